/*
 * Asks the server for pending battles of the type named in the triggering event and returns a
 * response event holding either the parsed PendingBattles or an error flag;
 * GetPendingBattlesResponseCommand takes that event and stores the battles in the model.
 */
using System;
using Belvevik.Kotr.Context.Events.Battle;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Controller.Battle
{
    public class GetPendingBattlesCommand : BaseNetCommand
    {
        public GetPendingBattlesCommand(BaseNetContext context) : base(context){ }

        public override string GetPath()
        {
            return "get_battles";
        }

        public override string GetRequestBody(Event evt)
        {
            GetPendingBattlesEvent getPendingBattlesEvent = (GetPendingBattlesEvent)evt;
            JsonNode requestBodyNode = new JsonNode(JsonNode.Type.OBJECT);
            requestBodyNode.AddField("type", getPendingBattlesEvent.BattleType);

            return requestBodyNode.print();
        }

        protected override Context.Events.ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            // An error reply carries no battle data, only the flag.
            if (hasErrors)
            {
                return new GetPendingBattlesResponseEvent(true);
            }
            return new GetPendingBattlesResponseEvent(PendingBattles.FromJson(responseData));
        }
    }
}
