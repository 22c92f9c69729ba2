/*
 * Sells silver by sending the resource id and denomination in a JSON object, and returns a
 * response event that marks either failure or plain success.
 */
using System;
using Belvevik.Kotr.Context.Events;					
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller {
	public class SellSilverCommand:BaseNetCommand {
		public SellSilverCommand(BaseNetContext context) : base(context) {}
		
		public override string GetPath() {
			return "sell_silver";
		}
		
		public override string GetRequestBody(Event evt) {
			SellSilverEvent request = (SellSilverEvent)evt;
			JsonNode body = new JsonNode(JsonNode.Type.OBJECT);
			body.AddField("resource", request.ResourceId);
			body.AddField("denomination", request.Denomination);

			return body.print();
		}
		
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger) {
			// Failure and success differ only in which constructor builds the event; no reply data
			// is read either way.
			if(hasErrors) {
				return new SellSilverResponseEvent(hasErrors);
			}

			return new SellSilverResponseEvent();
		}
	}
}
