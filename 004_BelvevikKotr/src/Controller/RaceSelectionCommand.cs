/*
 * Sets the kingdom's race by sending the chosen race id as race_id in a JSON object; the reply is
 * reduced to a success or failure flag.
 */
using System;
using Belvevik.Kotr.Context.Events;					
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller {
	public class RaceSelectionCommand:BaseNetCommand {
		public RaceSelectionCommand(BaseNetContext context) : base(context) {}
		
		public override string GetPath() {
			return "set_kingdom_race";
		}
		
		public override string GetRequestBody(Event evt) {
			RaceSelectEvent request = (RaceSelectEvent)evt;
			JsonNode body = new JsonNode(JsonNode.Type.OBJECT);
			body.AddField("race_id", request.Race);

			return body.print();
		}
		
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger) {
			// Nothing in the reply is read; only the error flag reaches the event.
			return new RaceSelectResponseEvent(hasErrors);
		}
	}
}
