/*
 * Asks the server to repair a district upgrade by sending district_id and upgrade_id, and echoes
 * back whichever of those ids the reply contains, along with the error flag.
 */
using System;
using Belvevik.Kotr.Context.Events;					
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller {
	public class RepairDistrictCommand:BaseNetCommand {
		public RepairDistrictCommand(BaseNetContext context) : base(context) {}
		
		public override string GetPath() {
			return "repair_district";
		}
		
		public override string GetRequestBody(Event evt) {
			RepairDistrictEvent request = (RepairDistrictEvent)evt;
			JsonNode body = new JsonNode(JsonNode.Type.OBJECT);
			body.AddField("district_id", request.DistrictId);
			body.AddField("upgrade_id", request.UpgradeId);
			
			return body.print();
		}
		
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger) {
			// Each id is read only when the reply contains it and stays null otherwise, including
			// on failure replies that lack those fields.
			string districtId = null;
			if(responseData.HasField("district_id")){
				districtId = responseData["district_id"].str;
			}
			
			string upgradeId = null;
			if(responseData.HasField("upgrade_id")){
				upgradeId = responseData["upgrade_id"].str;
			}
			return new RepairDistrictResponseEvent(districtId, upgradeId, hasErrors);
		}

	}
}
