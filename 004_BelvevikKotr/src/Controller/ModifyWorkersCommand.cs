/*
 * Changes how many workers are assigned to each district and reports the before and after counts
 * per district. The request body is a JSON array of {district_id, num_workers} objects, one for
 * each entry of DistrictWorkers. The reply's handler_response maps district ids to objects with
 * from and to values.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context.Events;			
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller {
	public class ModifyWorkersCommand:BaseNetCommand {
		public ModifyWorkersCommand(BaseNetContext context) : base(context) {}
		
		public override string GetPath() {
			return "modify_workers";
		}
		
		public override string GetRequestBody(Event evt) {
			ModifyWorkersEvent request = (ModifyWorkersEvent)evt;

			JsonNode body = new JsonNode(JsonNode.Type.ARRAY);
			
			// For example, a single entry d1 with 3 gives [{"district_id":"d1","num_workers":3}].
			foreach(KeyValuePair<string,int> kvp in request.DistrictWorkers) {
				JsonNode districtWrapper = new JsonNode(JsonNode.Type.OBJECT);
				districtWrapper.AddField("district_id", kvp.Key);
				districtWrapper.AddField("num_workers", kvp.Value);
				body.Add(districtWrapper);
			}

			return body.print();
		}
		
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event triggers) {
			if(hasErrors) {
				return new ModifyWorkersResponseEvent(hasErrors);
			}

			JsonNode data = responseData.GetField("handler_response");
			List<ModifiedWorkers> modifiedWorkerList = new List<ModifiedWorkers>();
			// Each district in the reply becomes one ModifiedWorkers entry, and districts the
			// reply leaves out are not reported.
			foreach(string districtId in data.keys) {
				ModifiedWorkers modifiedWorker = new ModifiedWorkers();
				modifiedWorker.districtId = districtId;
				modifiedWorker.from = data.GetField(districtId).GetField("from").i;
				modifiedWorker.to = data.GetField(districtId).GetField("to").i;
				
				modifiedWorkerList.Add(modifiedWorker);
			}
			
			return new ModifyWorkersResponseEvent(modifiedWorkerList);
		}
	}

}
