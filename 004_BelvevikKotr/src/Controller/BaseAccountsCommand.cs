/*
 * Base for commands that call the platform accounts service. Execute picks POST or GET from the
 * subclass's HttpMethod, joins the context base URL with the subclass path, and routes the reply
 * to ResponseHandler. The handler parses the body, collects platform errors through CheckErrors
 * and PlatformCodeString, asks the subclass for a response event with an error flag, and
 * dispatches it on KotrContext. Request headers carry the API key given at construction.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Controller {
    public abstract class BaseAccountsCommand : RoboPuppy.Command{
        protected static readonly string POST_METHOD = "POST";
        protected static readonly string GET_METHOD = "GET";
        private string _platformApiKey;
        protected BaseNetCommand.BaseNetContext context;
        public BaseAccountsCommand (BaseNetCommand.BaseNetContext context, string platformApiKey) {
            this.context = context;
            _platformApiKey = platformApiKey;
        }

        /// <summary>
        /// Only the exact strings POST and GET are handled; any other HttpMethod value sends
        /// nothing. GET sends neither body nor headers, so the API key goes out only on POST.
        /// </summary>
        public override void Execute (Event evt) {
            string method = this.HttpMethod ();
            if (method.Equals (POST_METHOD)){
                context.RequestMaker.DoPost (context.BaseUrl + this.GetPath(evt), this.GetRequestBody(evt), this.GetHeaders(), this.ResponseHandler);
            }else if( method.Equals(GET_METHOD) ){
                context.RequestMaker.DoGetOnly((this.context.BaseUrl + this.GetPath(evt)), this.ResponseHandler);
            }
        }

        public abstract string GetPath (Event evt);
        public abstract string HttpMethod ();

        public abstract string GetRequestBody (Event evt);

        /// <summary>
        /// A non-empty transport error fires the web-comm error event but does not stop processing;
        /// the body is still parsed so platform codes in it are logged and an error response can be
        /// dispatched.
        /// </summary>
        private void ResponseHandler(string responseBody, Dictionary<string, string> responseHeaders, string wwwError, params object[] values) {
            if (!String.IsNullOrEmpty (wwwError)) {
                Accounts.TriggerWebCommErrorEvent (wwwError);
            }

            JsonNode responseData = null;
            ResponseEvent responseEvent = null;
            try {
                responseData = new JsonNode(responseBody);
                List<KOTRError> errors = this.CheckErrors(responseData, wwwError);
                // hasErrors is true when CheckErrors recorded at least one code; a null event from
                // the subclass dispatches nothing.
                responseEvent = GetResponseEvent(responseData, (errors.Count > 0));
                if (responseEvent != null) {
                    KotrContext.Instance.Dispatch (responseEvent);
                }
            }catch(Exception) {
                Accounts.TriggerWebCommExceptionEvent (responseBody);
            }
        }

        protected abstract ResponseEvent GetResponseEvent (JsonNode responseData, bool hasErrors);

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
        /// Maps a platform code to a label and, for any code other than 200, appends an error with
        /// that label. Unknown codes give an empty label but are still recorded: 12 gives User Not
        /// Found and one error, 17 an empty label and one error, 200 an empty label and none.
        /// </summary>
        protected string PlatformCodeString(int code, List<KOTRError> errors){
            string codeString = string.Empty;
            switch(code){
            case 10:
                codeString = "Duplicate Account";
                break;
            case 11:
                codeString = "Invalid password";
                break;
            case 12:
                codeString = "User Not Found";
                break;
            case 13:
                codeString = "Duplicate Instance Name";
                break;
            case 14:
                codeString = "Value Error (missing or invalid request parameter)";
                break;
            case 15:
                codeString = "Invalid Account ID";
                break;
            case 16:
                codeString = "Invalid Session ID";
                break;
            case 18:
                codeString = "Account name already in use";
                break;
            case 403:
                codeString = "Unauthorized";
                break;
            case 501:
                codeString = "Game Service Error";
                break;
            case 503:
                codeString = "Auth Server Not Available";
                break;
            case 500:
                codeString = "Unknown Error";
                break;
            default:
                break;
            }
            if( code != 200){
                errors.Add(new KOTRError(code, codeString));
            }
            return codeString;
        }

        /// <summary>
        /// Checks sources in order: http_code, then code, then the transport error string. With
        /// http_code present, only values of 400 or more count and the code field gives the detail;
        /// an http_code below 400 ends the check with no errors even if code is set.
        /// </summary>
        protected List<KOTRError> CheckErrors(JsonNode data, string wwwError){
            List<KOTRError> platformErrors = new List<KOTRError>();
            if(data.HasField("http_code")){
                int httpErrorCode = data["http_code"].i;
                if(httpErrorCode >= 400){
                    int code = data["code"].i;
                    Logger.LogCommand(LogLevel.ERROR, string.Format("HTTP Error From Platform: {0}, wwwError:{1}, code:{2}, data:{3}", this.PlatformCodeString(code, platformErrors), wwwError, code, data.print()));
                }
            } else if(data.HasField("code")){
                int code = data["code"].i;
                if(code != 200){
                    Logger.LogCommand(LogLevel.ERROR, string.Format("Platform Error From Platform: {0}, wwwError:{1}, code:{2}", this.PlatformCodeString(code, platformErrors), wwwError, code));
                }
            } else if (!String.IsNullOrEmpty (wwwError)){
                /**
                 * Assumes standardized wwwerror messages (E.g. 502 <error message>)
                 */
                int errorCode = 503;
                // The first space-separated token is read as a status: 502 Bad Gateway gives 502,
                // recorded with an empty label, and text with no leading number gives 503.
                string[] parsedWwwError = wwwError.Split(' ');
                // TryParse writes 0 on failure, so the 503 default has to be restored.
                if (!int.TryParse(parsedWwwError[0], out errorCode)) {
                    errorCode = 503;
                }
                Logger.LogCommand(LogLevel.ERROR, String.Format("HTTP Error From Platform: {0}", PlatformCodeString(errorCode, platformErrors)));
            }
            return platformErrors;
        }
    }
}
