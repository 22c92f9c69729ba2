/*
 * Registers a new account by POSTing URL-encoded account details to v1/accounts and turns the
 * reply into a CreateMobileAccountsResponseEvent. The body always carries source, instance id,
 * extra username with colons removed, password, force_unique, source channel and partner id. It
 * adds name and email only when they are set. A successful reply fills a new UserAccount from the
 * top-level master_id and the nested instance_account object, and failures come back as a code and
 * message instead.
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

namespace Belvevik.Kotr.Controller
{
    public class CreateMobileAccountsCommand : BaseAccountsCommand
    {
        public CreateMobileAccountsCommand(BaseNetCommand.BaseNetContext context, string platformApiKey) : base(context, platformApiKey) { }

        public override string HttpMethod()
        {
            return BaseAccountsCommand.POST_METHOD;
        }

        public override string GetPath(Event evt)
        {
            return "v1/accounts";
        }

        public override string GetRequestBody(Event evt)
        {
            CreateMobileAccountsEvent cMAEvt = (CreateMobileAccountsEvent)evt;
            Dictionary<string, string> rDict = new Dictionary<string, string>(4);
            rDict.Add("source", cMAEvt.Account.LoginSource.ToString());
            rDict.Add("instance_id", cMAEvt.Account.InstanceId.ToString());   //ALWAYS pass this in!! important you never use default instance here!
            // Colons are stripped from the extra username, just as the master session request
            // strips them from the username it sends, so both calls send the same string.
            rDict.Add("extra_username", cMAEvt.Account.ExtraUserName.Replace(":", ""));
            rDict.Add("password", cMAEvt.Account.Password);

            // Optional fields are left out of the body entirely rather than sent empty; for
            // example, an account with no email sends no email key at all.
            if (string.IsNullOrEmpty(cMAEvt.Account.UserName) == false)
            {
                rDict.Add("name", cMAEvt.Account.UserName);
            }
            if (string.IsNullOrEmpty(cMAEvt.Account.EMail) == false)
            {
                rDict.Add("email", cMAEvt.Account.EMail);
            }
            // Sent on every request as the string "1", and the value is not taken from the
            // account.
            rDict.Add("force_unique", "1");
            rDict.Add("source_channel", cMAEvt.Account.SourceChannel);
            rDict.Add("source_partner_id", cMAEvt.Account.AquisitionPartnerID.ToString());
            return Utils.GetUrlEncodedString(rDict);
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors)
        {
            // Error replies use the same mapping as the other account commands. The server's code
            // and optional msg are returned when "code" is present; UNABLE_TO_PARSE_RESPONSE is
            // returned if reading them throws, and UNSPECIFIED_ERROR when no code is present.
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
                        return new CreateMobileAccountsResponseEvent(code, msg);
                    }
                }
                catch (Exception ex)
                {
                    string err = string.Format("GetInstanceAccountsCommand:GetResponseEvent Error JSON parsing exception. Fields: {0} --- Exception: {1} ", responseData, ex.ToString());
                    Logger.LogCommand(LogLevel.ERROR, err);
                    return new CreateMobileAccountsResponseEvent((int)ResponseCode.UNABLE_TO_PARSE_RESPONSE, "UNABLE TO PARSE RESPONSE");
                }
                return new CreateMobileAccountsResponseEvent((int)ResponseCode.UNSPECIFIED_ERROR, "");
            }

             UserAccount login = new UserAccount();
            try
            {
                // master_id sits at the top level. The account id, the instance id (read as an
                // integer) and the name come from the nested instance_account object. An exception
                // from any of these reads lands in the catch below.
                login.MasterId = responseData.GetField("master_id").str;
                JsonNode instanceAccount = responseData.GetField("instance_account");
                login.InstanceAccountId = instanceAccount.GetField("account_id").str;
               login.InstanceId = instanceAccount.GetField("instance_id").i;
                login.UserName = instanceAccount.GetField("name").str;
                return new CreateMobileAccountsResponseEvent(login);
            }
            catch (Exception ex)
            {
                string fields = "";
                if (responseData != null)
                {
                    foreach (object c in responseData.keys)
                    {
                        fields += c.ToString() + ",";
                    }
                }
                // The format indices are swapped against the argument order, so the output still
                // reads "Fields: <keys> Exception: <exception>".
                Logger.LogCommand(LogLevel.ERROR, string.Format("CreateMobileAccountsCommand:GetResponseEvent JSON parsing exception. Fields: {1} Exception: {0}", ex.ToString(), fields));
              return new CreateMobileAccountsResponseEvent((int)ResponseCode.JSON_PARSING_EXCEPTION,
                                                          "UNABLE TO PARSE ACCOUNT RESPONSE");
            }
        }
    }
}
