/*
 * Requests the total spend in US dollars for a master account. Execute replaces the default send
 * path so the master account id can be filled into the URL template before it POSTs a JSON body
 * holding the session id. The reply becomes a GetTotalSpendResponseEvent with the total and code,
 * or one with an error flag.
 */
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller
{
    /// <summary>
    /// Command to retrieve the total spend on microtransactions for an account.
    /// </summary>
    public class GetTotalSpendCommand : BaseNetCommand
    {
        public GetTotalSpendCommand(BaseNetContext context)
            : base(context) { }

        public override void Execute(Event evt)
        {
            GetTotalSpendEvent gtsEvt = (GetTotalSpendEvent)evt;
            // GetPath returns a template, so it must be formatted here. For example, account "42"
            // gives "/v1/accounts/42/orders/total_usd", which is appended to BaseUrl.
            var path = string.Format(this.GetPath(), gtsEvt.MasterAccountId);
            context.RequestMaker.DoPost(context.BaseUrl + path, this.GetRequestBody(evt),
                                            GetHeaders(), this.ResponseHandler);
        }

        public override string GetPath()
        {
            return "/v1/accounts/{0}/orders/total_usd";
        }

        public override string GetRequestBody(Event evt)
        {
            GetTotalSpendEvent gtsEvt = (GetTotalSpendEvent)evt;
            JsonNode request = new JsonNode(JsonNode.Type.OBJECT);
            request.AddField("sid", gtsEvt.MasterSessionId);
            return request.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            if (hasErrors == true)
            {
                Logger.LogModel(LogLevel.ERROR, "GetTotalSpendCommand had error");
                return new GetTotalSpendResponseEvent(true);
            }

            // The full reply is logged at DEBUG level before total_usd is read as a double and
            // code as an int.
            Logger.LogModel(LogLevel.DEBUG, responseData.print());

            return new GetTotalSpendResponseEvent(responseData.GetField("total_usd").d, responseData.GetField("code").i);
        }
    }
}
