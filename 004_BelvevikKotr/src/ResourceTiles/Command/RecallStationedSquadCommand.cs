/*
 * Network command that asks the server to recall a stationed squad, sending only its ID and
 * reporting back whether the call had errors.
 */
using Belvevik.Kotr.ResourceTiles.Events;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;

using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.ResourceTiles.Command {
    public class RecallStationedSquadCommand : BaseNetCommand {
        public RecallStationedSquadCommand(BaseNetContext context) : base(context) {
        }

        public override string GetPath() {
            return "recall_stationed_squad";
        }

        public override string GetRequestBody(Event evt) {
            // Reads a RecallStationedCommanderEvent; the cast throws for any other event type.
            RecallStationedCommanderEvent e = (RecallStationedCommanderEvent)evt;

            JsonNode reqRoot = new JsonNode(JsonNode.Type.OBJECT);
            // CommanderId is sent under the squad_id key.
            reqRoot.AddField("squad_id", e.CommanderId);

            return reqRoot.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger) {
            return new RecallStationedSquadResponseEvent(hasErrors);
        }
    }
}
