/*
 * Opens a master session by POSTing URL-encoded login details to v1/sessions. The body is built
 * from the event's account info: a username, password, login method, channel, an optional partner
 * tracking id, a platform label mapped from the client platform enum, and the Unity device
 * identifier. The reply becomes a CreateMasterSessionExResponseEvent. It holds either a new
 * UserAccount with the session and master ids, or an error message and code.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using UnityEngine;

namespace Belvevik.Kotr.Controller
{
    public class CreateMasterSessionExCommand : BaseAccountsCommand
    {
        public CreateMasterSessionExCommand(BaseNetCommand.BaseNetContext context, string platformApiKey) : base(context, platformApiKey) { }

        public override string GetPath(Event evt)
        {
            return "v1/sessions";
        }

        public override string HttpMethod()
        {
            return BaseAccountsCommand.POST_METHOD;
        }

        public override string GetRequestBody(Event evt)
        {
            CreateMasterSessionExEvent csEvt = (CreateMasterSessionExEvent)evt;

            Dictionary<string, string> rDict = new Dictionary<string, string>(4);
            // Remove our separator, in case the email string has it
            string username = csEvt.Accountinfo.ExtraUserName.Replace(":", "");
            // ExtraUserName takes priority, and the email is used only when the stripped extra
            // name is empty. For example, an ExtraUserName of ":" becomes "" and the email is sent
            // instead.
            if (string.IsNullOrEmpty(username) == true)
            {
                username = csEvt.Accountinfo.EMail.Replace(":", "");
            }

            rDict.Add("username", username);
            rDict.Add("password", csEvt.Accountinfo.Password);
            rDict.Add("method", csEvt.Accountinfo.LoginSource);

            rDict.Add("channel", csEvt.Accountinfo.SourceChannel);
            // The partner_tracking_id field is left out when the tracking id equals the empty
            // string.
            if (csEvt.Accountinfo.AquisitionPartnerTrackingID != string.Empty)
            {
                rDict.Add("partner_tracking_id", csEvt.Accountinfo.AquisitionPartnerTrackingID.ToString());
            }

            // Each listed client platform maps to a fixed label the server receives. Any enum
            // value not listed here is sent as "unknown".
            switch (csEvt.Accountinfo.LoginClientPlatform)
            {
                case UserAccount.ClientPlatform.iOS:
                 rDict.Add("platform", "iphone");
                 break;
                case UserAccount.ClientPlatform.GooglePlay:
                 rDict.Add("platform", "googleapp");
                 break;
                case UserAccount.ClientPlatform.Amazon:
                 rDict.Add("platform", "amazonapp");
                 break;
                case UserAccount.ClientPlatform.WindowsUniversal:
                 rDict.Add("platform", "windowsstoreapp");
                 break;
                case UserAccount.ClientPlatform.DesktopBrowser:
                 rDict.Add("platform", "webplayer");
                 break;
                case UserAccount.ClientPlatform.OSX:
                 rDict.Add("platform", "OSX");
                 break;
                default:
                 rDict.Add("platform", "unknown");
                 break;
            }
            // SystemInfo.deviceUniqueIdentifier is Unity's per-device id, so the session request
            // names the device it came from.
            rDict.Add("device_id", SystemInfo.deviceUniqueIdentifier);
           return Utils.GetUrlEncodedString(rDict);
        }


        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors)
        {
            // Error replies use the same mapping as the other account commands. When "code" is
            // present, the server's code and optional msg are returned; if reading them throws,
            // the result is UNABLE_TO_PARSE_RESPONSE; otherwise it is UNSPECIFIED_ERROR. This
            // event's constructor takes the message first and the code second.
            if (hasErrors == true)
            {
                try
                {
                    if (responseData.HasField("code") == true)
                    {
                        int code = responseData.GetField("code").i;
                        string msg = "";
                        if (responseData.HasField("msg") == true)
                        {
                            msg = responseData.GetField("msg").str;
                        } //value only passed on errors, it's ok if we don't have it...
                        return new CreateMasterSessionExResponseEvent(msg, code);
                    }
                }
                catch (Exception ex)
                {
                    string err = string.Format("GetMasterIDCommand:GetResponseEvent Error JSON parsing exception. Fields: {0} --- Exception: {1} ", responseData, ex.ToString());
                    Logger.LogCommand(LogLevel.ERROR, err);
                    return new CreateMasterSessionExResponseEvent("UNABLE TO PARSE RESPONSE", (int)ResponseCode.UNABLE_TO_PARSE_RESPONSE);
                }
                return new CreateMasterSessionExResponseEvent("", (int)ResponseCode.UNSPECIFIED_ERROR);
            }

            // A fresh UserAccount is filled with only the two ids from the reply, and its other
            // fields stay at their defaults.
            UserAccount login = new UserAccount();


            try
            {

                login.MasterSessionId = responseData["session_id"].str;
                login.MasterId = responseData["master_id"].str;

                return new CreateMasterSessionExResponseEvent(login);
            }
            catch (Exception ex)
            {
                // On a parse failure only the reply's top-level key names are logged,
                // comma-joined, and the caller gets JSON_PARSING_EXCEPTION.
                string fields = "";
                if (responseData != null)
                {
                    foreach (object c in responseData.keys)
                    {
                        fields += c.ToString() + ",";
                    }
                }
                string err = string.Format("CreateMobileMasterSessionCommand:GetResponseEvent JSON parsing exception. Fields: {0} --- Exception: {1} ", fields, ex.ToString());

                Logger.LogCommand(LogLevel.ERROR, err);
                return new CreateMasterSessionExResponseEvent("UNABLE TO PARSE SESSION ID", (int)ResponseCode.JSON_PARSING_EXCEPTION);
            }
        }
    }
}
