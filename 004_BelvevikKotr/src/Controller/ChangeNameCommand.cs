/*
 * Renames an instance account through the platform accounts API. Execute is overridden to fill
 * account ids into a path template, send a form-encoded body with the new name, session id and
 * instance id, and attach the API key headers. GetResponseEvent judges success from the reply's
 * code field and, on success, returns the name the server stored.
 */
using System;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Controller
{
    public class ChangeNameCommand : BaseNetCommand
    {
        private string _platformApiKey;
        public ChangeNameCommand(BaseNetCommand.BaseNetContext context, string platformApiKey) : base(context){
            _platformApiKey = platformApiKey;
        }
        public override string GetPath()
        {
            // Two slots, filled in Execute with the master id then the account id: ids 7 and 42
            // give v1/accounts/7/instance_accounts/42.
            return "v1/accounts/{0}/instance_accounts/{1}";
        }

        public override void Execute(Event evt)
        {
            ChangeNameRequest cnr = (ChangeNameRequest)evt;
            string path = string.Format(GetPath(), cnr.MasterId, cnr.AccountId);
            string requestBody = GetRequestBody(evt);
            context.RequestMaker.DoPost(string.Format("{0}{1}", context.BaseUrl, path), requestBody, GetHeaders(), this.ResponseHandler);
        }

        public override string GetRequestBody(Event evt)
        {
            ChangeNameRequest cnr = (ChangeNameRequest)evt;
            Dictionary<string, string> requestBody = new Dictionary<string, string>();
            requestBody.Add("name", cnr.NewName);
            requestBody.Add("session_id", cnr.MasterSessionId);
            requestBody.Add("instance_id", cnr.InstanceId.ToString());
            // The body is form-encoded, matching the default Content-Type set in GetHeaders.
            return Utils.GetUrlEncodedString(requestBody);
        }

        protected Dictionary<string, string> GetHeaders(bool isJson = false){
            Dictionary<string, string> headers = new Dictionary<string, string>(3);
            headers.Add("X-Api-Key", _platformApiKey);
            headers.Add("X-Suppress-Codes", "1");
            if(isJson){
                headers.Add("Content-Type", "application/json");
            }else{
                headers.Add("Content-Type", "application/x-www-form-urlencoded");
            }
            return headers;
        }

        /// <summary>
        /// Any code other than 200 counts as an error; the check reads the code field itself
        /// instead of using the hasErrors argument.
        /// </summary>
        private bool HasErrors(JsonNode responseData){
            int statusCode = responseData["code"].i;
            if(statusCode == 200){
                return false;
            }
            return true;
        }

        protected override ResponseEvent GetResponseEvent (JsonNode responseData, bool hasErrors, Event trigger)
        {
            if(HasErrors(responseData)){
                // The failing code is passed on so listeners can tell errors apart.
                return new ChangeNameResponse(true, responseData["code"].i);
            }
            // The new name is read back from the reply's instance_account object rather than taken
            // from the request.
            return new ChangeNameResponse (responseData.GetField("instance_account").GetField("name").str);
        }
    }
}
