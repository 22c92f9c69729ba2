/*
 * Looks up the instance accounts under a master account with a GET to v1/accounts/{master
 * id}/instance_accounts. The master session id is passed as a query parameter, and no body is
 * sent. A successful reply yields the name, instance id and account id of the first listed
 * account. Errors become a code and message in a GetInstanceAccountsResponseEvent.
 */
using System;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller
{
    public class GetInstanceAccountsCommand : BaseAccountsCommand
    {
        public GetInstanceAccountsCommand(BaseNetCommand.BaseNetContext context, string platformApiKey) : base(context, platformApiKey) { }

        public override string GetPath(Event evt)
        {
            GetInstanceAccountsEvent gptEvt = (GetInstanceAccountsEvent)evt;
            // For master "m1" and session "s1" the path is
            // "v1/accounts/m1/instance_accounts?session_id=s1".
            return string.Format("v1/accounts/{0}/instance_accounts?session_id={1}", gptEvt.MasterID, gptEvt.MasterSessionID);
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
            // When "code" is present, the server's code and optional msg are returned.
            // UNABLE_TO_PARSE_RESPONSE is returned if reading them throws, and UNSPECIFIED_ERROR
            // when there is no code.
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
                        return new GetInstanceAccountsResponseEvent(code, msg);
                    }
                }
                catch (Exception ex)
                {
                    string err = string.Format("GetInstanceAccountsCommand:GetResponseEvent Error JSON parsing exception. Fields: {0} --- Exception: {1} ", responseData, ex.ToString());
                    Logger.LogCommand(LogLevel.ERROR, err);
                    return new GetInstanceAccountsResponseEvent((int)ResponseCode.UNABLE_TO_PARSE_RESPONSE, "UNABLE TO PARSE RESPONSE");
                }
                return new GetInstanceAccountsResponseEvent((int)ResponseCode.UNSPECIFIED_ERROR, "");
            }

            try
            {
                // Only index 0 of the accounts array is read, so any further instance accounts in
                // the reply are ignored. The three values are returned together.
                string accountName = responseData["accounts"][0]["name"].str;
                int accountInstanceid = responseData["accounts"][0]["instance_id"].i;
                string accountId= responseData["accounts"][0]["account_id"].str;

                return new GetInstanceAccountsResponseEvent(accountName, accountInstanceid, accountId);
            }
            catch (Exception ex)
            {
                // This failure is logged to the UI log channel with the stack trace, unlike the
                // command log used by the other branches.
                Logger.LogUi(LogLevel.ERROR, "Unable to parse out account name for instance accounts::" + ex.ToString() + "\n" + ex.StackTrace);
                return new GetInstanceAccountsResponseEvent((int)ResponseCode.JSON_PARSING_EXCEPTION, "UNABLE TO PARSE ACCOUNT NAME");
            }
        }
    }
}
