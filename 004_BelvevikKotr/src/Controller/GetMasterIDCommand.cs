/*
 * Resolves a master session id to its master account id with a GET to v1/sessions/{session id}
 * that sends no body. The reply becomes a GetMasterIDResponseEvent holding either the master id or
 * an error code and message.
 */
using System;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller
{
    /// <summary>
    /// Command for the master ID
    /// </summary>
    public class GetMasterIDCommand : BaseAccountsCommand
    {
        public GetMasterIDCommand(BaseNetCommand.BaseNetContext context, string platformApiKey) : base(context, platformApiKey) { }

        public override string GetPath(Event evt)
        {
            GetMasterIDEvent gptEvt = (GetMasterIDEvent)evt;
            // For session id "s1" the path is "v1/sessions/s1". The event must be a
            // GetMasterIDEvent, or the cast throws.
            return string.Format("v1/sessions/{0}", gptEvt.MasterSessionID);
        }

        public override string HttpMethod()
        {
            return BaseAccountsCommand.GET_METHOD;
        }

        public override string GetRequestBody(Event evt)
        {
            return string.Empty;
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors)
        {
            // When "code" is present, its value and the optional msg are returned. An exception
            // while reading them gives UNABLE_TO_PARSE_RESPONSE, and a reply with no code gives
            // UNSPECIFIED_ERROR.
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
                        return new GetMasterIDResponseEvent(code, msg);
                    }
                }
                catch (Exception ex)
                {
                    string err = string.Format("GetMasterIDCommand:GetResponseEvent Error JSON parsing exception. Fields: {0} --- Exception: {1} ", responseData, ex.ToString());
                    Logger.LogCommand(LogLevel.ERROR, err);
                    return new GetMasterIDResponseEvent((int)ResponseCode.UNABLE_TO_PARSE_RESPONSE, "UNABLE TO PARSE RESPONSE");
                }
                return new GetMasterIDResponseEvent((int)ResponseCode.UNSPECIFIED_ERROR, "");
            }

            try
            {
                // The id is nested under the account object. A read that throws here is logged
                // with the whole reply and returned as JSON_PARSING_EXCEPTION.
                string masterId = responseData["account"]["master_id"].str;
                return new GetMasterIDResponseEvent(masterId);
            }
            catch (Exception ex)
            {
                // Unlike the account and session commands, this logs the whole reply, not only its
                // key names.
                string err = string.Format("GetMasterIDCommand:GetResponseEvent JSON parsing exception. Fields: {0} --- Exception: {1} ", responseData, ex.ToString());

                Logger.LogCommand(LogLevel.ERROR, err);
                return new GetMasterIDResponseEvent((int)ResponseCode.JSON_PARSING_EXCEPTION,
                                                          "UNABLE TO PARSE MASTER ID");
            }
        }
    }
}
