/*
 * Sends a buy_silver request naming a resource and an amount, turning the event's ResourceTypes
 * value into the lower-case name the request uses, and reports the outcome through
 * BuySilverResponseEvent.
 */
using System;
using Belvevik.Kotr.Context.Events;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Controller
{
    public class BuySilverCommand : BaseNetCommand
    {
        public BuySilverCommand(BaseNetContext context) : base(context){ }

        public override string GetPath()
        {
            return "buy_silver";
        }

        public override string GetRequestBody (Event evt)
        {
            BuySilverEvent buySilverEvt = (BuySilverEvent)evt;
            JsonNode requestBodyNode = new JsonNode(JsonNode.Type.OBJECT);
            string resource = null;
            // TIMBER is sent as wood; every other member is sent as its enum name in lower case.
            if(buySilverEvt.ResourceType == ResourceTypes.TIMBER)
            {
                resource = "wood";
            }else
            {
                resource = buySilverEvt.ResourceType.ToString().ToLower();
            }
            requestBodyNode.AddField("resource", resource);
            // The amount field takes the event's Denomination.
            requestBodyNode.AddField("amount", buySilverEvt.Denomination);

            return requestBodyNode.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            // The reply body is not read on success; only the error flag is reported.
            if(hasErrors)
            {
                return new BuySilverResponseEvent(true);
            }
            return new BuySilverResponseEvent ();
        }
    }
}
