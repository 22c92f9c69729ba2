/*
 * Asks the accounts service to open an instance session under an existing master session. The
 * master session id goes into the POST path and the account id into a URL-encoded body. The reply
 * becomes a CreateInstanceSessionResponseEvent that carries either the new instance session id or
 * an error code and message. On success the id is also written to the shared RequestMaker as
 * GameSessionId, so that state outlives this command.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller
{
    public class CreateInstanceSessionCommand : BaseAccountsCommand
    {
        public CreateInstanceSessionCommand(BaseNetCommand.BaseNetContext context, string platformApiKey)
            : base(context, platformApiKey)
        {

        }

        /// <summary>
        /// Expects a CreateInstanceSessionEvent, and any other event type makes the cast throw. For
        /// master session id "abc" the path is "v1/sessions/abc/instances".
        /// </summary>
        public override string GetPath(Event evt)
        {
            CreateInstanceSessionEvent cisEvt = (CreateInstanceSessionEvent)evt;
            return string.Format("v1/sessions/{0}/instances", cisEvt.MasterSessionId);
        }

        public override string HttpMethod()
        {
            return BaseAccountsCommand.POST_METHOD;
        }

        public override string GetRequestBody(Event evt)
        {
            CreateInstanceSessionEvent cisEvt = (CreateInstanceSessionEvent)evt;
            Dictionary<string, string> rDict = new Dictionary<string, string>(1);
            rDict.Add("account_id", cisEvt.AccountId);
            return Utils.GetUrlEncodedString(rDict);
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors)
        {
            // Error replies are mapped in three ways. A "code" field gives that code plus "msg",
            // which is empty when absent. A parse exception gives UNABLE_TO_PARSE_RESPONSE. A
            // reply with no "code" falls through to UNSPECIFIED_ERROR.
            if (hasErrors == true)
            {
                try
                {
                    if (responseData.HasField("code") == true)
                    {
                        int code = responseData.GetField("code").i;
                        string msg = string.Empty;
                        if (responseData.HasField("msg") == true)
                        {
                            msg = responseData.GetField("msg").str;
                        } //value only passed on errors, it's ok if we don't have it...
                        return new CreateInstanceSessionResponseEvent(code, msg);
                    }
                }
                catch (Exception ex)
                {
                    string err = string.Format("GetInstanceAccountsCommand:GetResponseEvent Error JSON parsing exception. Fields: {0} --- Exception: {1} ", responseData, ex.ToString());
                    Logger.LogCommand(LogLevel.ERROR, err);
                    return new CreateInstanceSessionResponseEvent((int)ResponseCode.UNABLE_TO_PARSE_RESPONSE,
                                                          "UNABLE TO PARSE RESPONSE");
                }
                return new CreateInstanceSessionResponseEvent((int)ResponseCode.UNSPECIFIED_ERROR, string.Empty);
            }

            string instanceSessionId = responseData["instance_session_id"].str;

            try
            {
                // The id is stored on the context's RequestMaker before the event is built, so
                // anything else using that RequestMaker already sees the new session id when this
                // event goes out.
                this.context.RequestMaker.GameSessionId = instanceSessionId;

                return new CreateInstanceSessionResponseEvent(instanceSessionId);
            }
            catch (Exception ex)
            {
                // Only the reply's top-level key names are logged, comma-joined with a trailing
                // comma; for example, keys code and msg give "code,msg,".
                string fields = "";
                if (responseData != null)
                {
                    foreach (object c in responseData.keys)
                    {
                        fields += c.ToString() + ",";
                    }
                }
                Logger.LogCommand(LogLevel.ERROR, string.Format("CreateInstanceSessionCommand:GetResponseEvent JSON parsing. Fields: {0} Exception: {1}", fields, ex.ToString()));
                return new CreateInstanceSessionResponseEvent((int)ResponseCode.JSON_PARSING_EXCEPTION,
                                                              "CANNOT PARSE INSTANCE SESSION_RESPONSE");
            }
        }

    }
}
