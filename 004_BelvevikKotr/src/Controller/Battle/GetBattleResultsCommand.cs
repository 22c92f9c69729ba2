/*
 * Requests battle results between a start and end index; a successful reply is parsed into
 * BattleResults and wrapped in a GetAdditionalDataEvent before being returned.
 */
using System;
using Belvevik.Kotr.Context.Events.Battle;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Controller.Battle
{
    public class GetBattleResultsCommand : BaseNetCommand
    {
        public GetBattleResultsCommand(BaseNetContext context) : base(context){ }

        public override string GetPath()
        {
            return "get_battle_results";
        }

        public override string GetRequestBody(Event evt)
        {
            GetBattleResultsEvent getBattleResultsEvent = (GetBattleResultsEvent)evt;
            JsonNode requestBodyNode = new JsonNode(JsonNode.Type.OBJECT);
            requestBodyNode.AddField("start_index", getBattleResultsEvent.StartIndex);
            requestBodyNode.AddField("end_index", getBattleResultsEvent.EndIndex);

            return requestBodyNode.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            // On error the plain response event is returned with its error flag set, without the
            // GetAdditionalDataEvent wrapper used on success.
            if (hasErrors)
            {
                return new GetBattleResultsResponseEvent(true);
            }
            // The whole response object goes to BattleResults.FromJson, not a nested field such as
            // handler_response.
            GetAdditionalDataEvent dataEvent = new GetAdditionalDataEvent(new GetBattleResultsResponseEvent(BattleResults.FromJson(responseData)));
            return dataEvent;
        }
    }
}
