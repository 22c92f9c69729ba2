/*
 * Sends a harvest request for several districts as a JSON body and converts the reply into
 * per-district harvest amounts.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller {
	public class HarvestCommand:BaseNetCommand {
		private string[] _districtIds;
		
		public HarvestCommand(BaseNetContext context) : base(context) {}
		
		public override string GetPath() {
			return "harvest_district";
		}

		public override string GetRequestBody(Event evt) {
			HarvestEvent request = (HarvestEvent)evt;
			
			_districtIds = new string[request.DistrictsToHarvest.Keys.Count];
			request.DistrictsToHarvest.Keys.CopyTo(_districtIds, 0);



			// Each district id becomes a field of one object, with the dictionary entry for that
			// id as its value, and the object is nested under "districts".
			JsonNode districts = new JsonNode(JsonNode.Type.OBJECT);
			foreach(string key in request.DistrictsToHarvest.Keys) {
				districts.AddField(key, request.DistrictsToHarvest[key]);
			}

			JsonNode body = new JsonNode();
			body.AddField("districts", districts);

			return body.print();
		}

		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger) {
			JsonNode data = responseData.GetField("handler_response");
			// On error an empty event is returned before the reply is walked.
			if(hasErrors) {
				return new HarvestResponseEvent();
			}

			Dictionary<string, HarvestData> harvestedDistricts = new Dictionary<string, HarvestData>();
			// Every key under "handler_response" is taken as a district id, and its harvest_amount
			// integer becomes that district's HarvestData.
			foreach(string key in data.keys) {
				harvestedDistricts[key] = new HarvestData(data[key].GetField("harvest_amount").i);
			}

			return new HarvestResponseEvent(harvestedDistricts);
		}

	}
}
