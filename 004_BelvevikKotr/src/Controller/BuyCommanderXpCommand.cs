/*
 * Sends a buy_commander_exp request for one commander and reports back only whether the call
 * failed.
 */
using System;
using Belvevik.Kotr.Context.Events;
using Belvevik.RoboPuppy;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Controller
{
    public class BuyCommanderXpCommand : BaseNetCommand
    {
        public BuyCommanderXpCommand(BaseNetContext context) : base(context){ }

        public override string GetPath()
        {
            return "buy_commander_exp";
        }

        public override string GetRequestBody (Event evt)
        {
            BuyCommanderXpEvent buyCommanderXpEvt = (BuyCommanderXpEvent)evt;
            JsonNode requestBodyNode = new JsonNode(JsonNode.Type.OBJECT);
            requestBodyNode.AddField("commander_id", buyCommanderXpEvt.CommanderId);

            return requestBodyNode.print();
        }

        /// <summary>
        /// The response body is not read; the event carries the error flag and no commander data.
        /// </summary>
        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            return new BuyCommanderXpResponseEvent (hasErrors);
        }
    }
}
