/*
 * Asks the server to heal the army of one commander, sending its id in a JSON object, and reports
 * only whether the call failed.
 */
using System;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller {
	public class HealArmyCommand:BaseNetCommand
	{
		public HealArmyCommand(BaseNetContext context) : base(context) {}

		public override string GetPath() {
			return "heal_army";
		}

		public override string GetRequestBody(Event evt) 
		{
			var request = (HealArmyEvent)evt;
			JsonNode body = new JsonNode(JsonNode.Type.OBJECT);
			body.AddField("commander_id", request.CommanderId);

			return body.print();
		}

		protected override Belvevik.Kotr.Context.Events.ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger) {
			// No reply data is read; the event carries just the error flag.
			return new HealArmyResponseEvent(hasErrors);
		}
	}

}
