/*
 * Requests a wall repair for one district by sending its id as district_id in a JSON object; the
 * response event holds only the error flag.
 */
using System;
using Belvevik.Kotr.Context.Events;						
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller {
	public class RepairWallCommand:BaseNetCommand {
		public RepairWallCommand(BaseNetContext context) : base(context) {}
		
		public override string GetPath() {
			return "repair_wall";
		}
		
		public override string GetRequestBody(Event evt) {
			RepairWallEvent request = (RepairWallEvent)evt;
			JsonNode body = new JsonNode(JsonNode.Type.OBJECT);
			body.AddField("district_id", request.DistrictId);
			
			return body.print();
		}
		
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger) {
			// No field of the reply is read, so success carries no repaired state.
			return new RepairWallResponseEvent(hasErrors);
		}
	}
}
