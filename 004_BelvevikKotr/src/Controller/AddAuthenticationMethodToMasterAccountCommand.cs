/*
 * Links a username and password to a master account by POSTing a URL-encoded form to
 * v1/accounts/{MasterId}/auth. The request authenticates with the master session id when one is
 * set, and otherwise with a token. The reply is mapped to a success event, to the server's code
 * and message, or to a local negative code when the error body cannot be read. The platform API
 * key is handed to the base command.
 */
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Context.Events;
using Belvevik.RoboPuppy;
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Controller
{
    public class AddAuthenticationMethodToMasterAccountCommand : BaseAccountsCommand
    {
        public AddAuthenticationMethodToMasterAccountCommand(BaseNetCommand.BaseNetContext context, string platformApiKey)
            : base(context, platformApiKey)
        {
        }

        /// <summary>
        /// The path depends on the event because the master id is inserted into it; for example
        /// master id 42 gives v1/accounts/42/auth.
        /// </summary>
        public override string GetPath(Event evt)
        {
            AddAuthenticationMethodToMasterAccountEvent loginEvent = (AddAuthenticationMethodToMasterAccountEvent)evt;
            return string.Format("v1/accounts/{0}/auth", loginEvent.MasterId);
        }

        public override string HttpMethod()
        {
            return POST_METHOD;
        }

        public override string GetRequestBody(Event evt)
        {
            AddAuthenticationMethodToMasterAccountEvent loginEvent = (AddAuthenticationMethodToMasterAccountEvent)evt;

            var dictionary = new Dictionary<String, String>();
            // A null or empty session id switches the request to token authentication; the token
            // and session_id keys are never both sent.
            if (string.IsNullOrEmpty(loginEvent.MasterSessionId))
            {
                dictionary.Add("token", loginEvent.Token);
            }
            else
            {
                dictionary.Add("session_id", loginEvent.MasterSessionId);
            }
            dictionary.Add("username", loginEvent.Username);
            dictionary.Add("password", loginEvent.Password);
            dictionary.Add("source", loginEvent.Source);
            // Utils.GetUrlEncodedString turns the dictionary into the form body; the keys are
            // fixed, so each appears once.
            return Utils.GetUrlEncodedString(dictionary);
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors)
        {
            ResponseEvent respEvent;
            // Success needs nothing from the body; only error replies are parsed.
            if (hasErrors)
            {
                int errorCode;
                String errorMsg;
                try
                {
                    // A body without a code field gives code -1 with an empty message; a code
                    // without a msg field gives that code with an empty message.
                    if (responseData.HasField("code"))
                    {
                        errorCode = responseData.GetField("code").i;
                        errorMsg = "";
                        if (responseData.HasField("msg"))
                        {
                            errorMsg = responseData.GetField("msg").str;
                        }
                        respEvent = new AddAuthenticationMethodToMasterAccountResponseEvent(errorCode, errorMsg);
                    }
                    else
                    {
                        // This returns at once instead of assigning respEvent, with the same
                        // effect as falling through.
                        return new AddAuthenticationMethodToMasterAccountResponseEvent(-1, "");
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while reading the fields is logged together with the raw body
                    // and reported as code -3.
                    String log = String.Format("AddAuthenticationMethodToMasterAccountCommand:GetResponseEvent Error JSON parsing exception. Fields: {0} --- Exception: {1} ", responseData, ex.ToString());
                    Lumberjack.Logger.LogCommand(Lumberjack.LogLevel.ERROR, log);
                    respEvent = new AddAuthenticationMethodToMasterAccountResponseEvent(-3, "UNABLE TO PARSE RESPONSE");
                }
            }
            else
            {
                respEvent = new AddAuthenticationMethodToMasterAccountResponseEvent();
            }

            return respEvent;
        }
    }
}
