/*
 * Recalls one commander by sending its id as commander_id in a JSON object to the recall endpoint,
 * and reports only whether the request failed.
 */
using System;
using Belvevik.Kotr.Context.Events;			
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller {
	public class RecallCommanderCommand:BaseNetCommand {
		public RecallCommanderCommand(BaseNetContext context) : base(context) {}

		public override string GetPath() {
			return "recall_commander";
		}
		
		public override string GetRequestBody(Event evt) {
			RecallCommanderEvent request = (RecallCommanderEvent)evt;
			JsonNode body = new JsonNode(JsonNode.Type.OBJECT);
			body.AddField("commander_id", request.CommanderId);

			return body.print();
		}
		
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger) {
			// The reply body is ignored, so this event tells callers nothing beyond the error
			// flag.
			return new RecallCommanderResponseEvent(hasErrors);
		}
	}

}
