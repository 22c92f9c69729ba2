/*
 * Tells the server which battle results have been viewed and refreshes the model with what it
 * returns. Each ResultStatus becomes an object with result_id and viewed inside a results array;
 * on success the reply is parsed with BattleResults.FromJson and stored through
 * UpdateBattleResults before an empty success event is returned.
 */
using System;
using Belvevik.Kotr.Context.Events.Battle;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context.Events;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Controller.Battle
{
    public class MarkBattleResultsCommand : BaseNetCommand
    {
        public MarkBattleResultsCommand(BaseNetContext context) : base(context){ }

        public override string GetPath()
        {
            return "mark_battle_results";
        }

        public override string GetRequestBody(Event evt)
        {
            MarkBattleResultsEvent markBattleResultsEvent = (MarkBattleResultsEvent)evt;
            JsonNode requestBodyNode = new JsonNode(JsonNode.Type.OBJECT);
            JsonNode resultsNode = new JsonNode(JsonNode.Type.ARRAY);

            // An empty status list still sends a results field, as an empty array.
            foreach(ResultStatus battleResult in markBattleResultsEvent.StatusList)
            {
                JsonNode resultNode = new JsonNode(JsonNode.Type.OBJECT);
                resultNode.AddField("result_id", battleResult._id);
                resultNode.AddField("viewed", battleResult._viewed);
                resultsNode.Add(resultNode);
            }
            requestBodyNode.AddField("results", resultsNode);
            return requestBodyNode.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            if (hasErrors)
            {
                return new MarkBattleResultsResponseEvent(true);
            }
            // The model is updated here, before the event is returned, so
            // MarkBattleResultsResponseCommand only has to log.
            Context.KotrContext.Instance.Model.UpdateBattleResults(BattleResults.FromJson(responseData));
            return new MarkBattleResultsResponseEvent();
        }
    }
}
