using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller
{
    /// <summary>
    /// Base for the commands that talk to a server: posts the command's body to BaseUrl + GetPath(),
    /// parses the reply and dispatches the response event on KotrContext.
    /// </summary>
    public abstract class BaseNetCommand : RoboPuppy.Command
    {
        /// <summary>
        /// What a command needs to reach its server, taken once when the command is built.
        /// </summary>
        public class BaseNetContext
        {
            public BaseNetContext(RequestMaker requestMaker, string baseUrl, string clientVersion)
            {
                RequestMaker = requestMaker;
                BaseUrl = baseUrl;
                ClientVersion = clientVersion;
            }

            public RequestMaker RequestMaker { get; private set; }
            public string BaseUrl { get; private set; }
            public string ClientVersion { get; private set; }
        }

        private static readonly string CLIENT_VERSION_HEADER = "X-CLIENT-VERSION";

        protected BaseNetContext context;

        public BaseNetCommand(BaseNetContext context)
        {
            this.context = context;
        }

        public abstract string GetPath();

        /// <summary>
        /// For commands whose path depends on the event; by default the plain path.
        /// </summary>
        public virtual string GetPath(Event evt)
        {
            return GetPath();
        }

        public abstract string GetRequestBody(Event evt);

        /// <summary>
        /// Called for every parsed reply, with hasErrors set when the reply carries an "errors" list.
        /// </summary>
        protected abstract ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger);

        /// <summary>
        /// The event dispatched for the errors a server reports; by default the generic
        /// ERROR_RESPONSE that the screens answer with an alert.
        /// </summary>
        protected virtual ResponseEvent GetErrorResponseEvent(List<KOTRError> errors)
        {
            return new GenericErrorResponseEvent(errors);
        }

        protected virtual Dictionary<string, string> GetHeaders()
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");
            if (!string.IsNullOrEmpty(context.ClientVersion))
            {
                headers.Add(CLIENT_VERSION_HEADER, context.ClientVersion);
            }
            return headers;
        }

        /// <summary>
        /// The triggering event rides along with the request, so GetResponseEvent gets it back.
        /// </summary>
        public override void Execute(Event evt)
        {
            context.RequestMaker.DoPost(context.BaseUrl + GetPath(evt), GetRequestBody(evt), GetHeaders(),
                new ResponseHandlerDelegate(this.ResponseHandler), evt);
        }

        protected void ResponseHandler(string responseBody, Dictionary<string, string> responseHeaders, string errors, params object[] values)
        {
            Event trigger = (values != null && values.Length > 0) ? values[0] as Event : null;
            try
            {
                JsonNode responseData;
                try
                {
                    responseData = new JsonNode(responseBody);
                }
                catch (Exception e)
                {
                    Logger.LogCommand(LogLevel.ERROR, string.Format("{0}: unreadable reply: {1}", GetType().Name, e.Message));
                    Dispatch(GetErrorResponseEvent(new List<KOTRError>()));
                    return;
                }

                // RequestMaker hands on its own error body ({"errors":[...]}) when the request
                // failed, so a transport failure and a server error both arrive as an "errors" list.
                bool hasErrors = responseData.HasFieldValue("errors") && responseData["errors"].list.Count > 0;
                if (hasErrors)
                {
                    Logger.LogCommand(LogLevel.ERROR, string.Format("{0}: errors in reply: {1}", GetType().Name, responseData["errors"].print()));
                    if (!string.IsNullOrEmpty(errors))
                    {
                        Dispatch(new NotificationEvent("NETWORK_ERROR", new Notification("NETWORK_ERROR", errors, new Dictionary<string, string>(), null)));
                    }
                    else
                    {
                        Dispatch(GetErrorResponseEvent(KOTRError.listFromJson(responseData["errors"])));
                    }
                }
                else
                {
                    ParseModel(responseData);
                }

                Dispatch(GetResponseEvent(responseData, hasErrors, trigger));
            }
            catch (Exception e)
            {
                Logger.LogCommand(LogLevel.ERROR, string.Format("{0}: handling the reply failed: {1}", GetType().Name, e));
            }
        }

        /// <summary>
        /// A game server reply carries the parts of the player's state that changed; the context's
        /// parsers take them into the model, and MODEL_UPDATE then refreshes the services.
        /// </summary>
        private static void ParseModel(JsonNode responseData)
        {
            KotrContext kotrContext = KotrContext.Instance;
            if (kotrContext.ModelParsers == null)
            {
                return;
            }
            if (kotrContext.PreParsers != null)
            {
                kotrContext.PreParsers(responseData);
            }
            kotrContext.ModelParsers(responseData);
            if (kotrContext.PostParsers != null)
            {
                kotrContext.PostParsers(responseData);
            }
            kotrContext.Model.FireModelUpdated();
        }

        private static void Dispatch(Event evt)
        {
            if (evt != null)
            {
                KotrContext.Instance.Dispatch(evt);
            }
        }
    }
}
