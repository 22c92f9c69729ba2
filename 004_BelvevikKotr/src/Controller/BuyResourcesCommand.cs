/*
 * Sends a buy_res request with a resources object holding one entry, keyed by the event's resource
 * type with its purchase level as the value, and reports only the error flag back.
 */
using System;
using Belvevik.Kotr.Context.Events;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Controller
{
    public class BuyResourcesCommand : BaseNetCommand
    {
        public BuyResourcesCommand(BaseNetContext context) : base(context){ }

        public override string GetPath()
        {
            return "buy_res";
        }

        public override string GetRequestBody (Event evt)
        {
            BuyResourcesEvent buyResourcesEvt = (BuyResourcesEvent)evt;
            JsonNode requestBodyNode = new JsonNode(JsonNode.Type.OBJECT);
            JsonNode resourcesNode = JsonNode.obj;
            requestBodyNode.AddField("resources", resourcesNode);
            // One resource entry is written per request, so buying several resources takes several
            // events.
            resourcesNode.AddField(buyResourcesEvt.ResourceType, buyResourcesEvt.PurchaseLevel);

            return requestBodyNode.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            return new BuyResourcesResponseEvent (hasErrors);
        }
    }
}
