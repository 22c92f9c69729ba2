/*
 * Fetches kingdom information for a list of kingdom ids and returns it keyed by id under the
 * GET_KINGDOM_INFO_RESPONSE name. The body is {"ids":[...]}, and each top-level field of the reply
 * is parsed by the KingdomInfo model's FromJson.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context.Events.Info;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.KingdomInfo;

#pragma warning disable 0618
namespace Belvevik.Kotr.Controller.KingdomInfo {

	public class GetKingdomInfoCommand : BaseNetCommand
	{
		public GetKingdomInfoCommand(BaseNetContext context) : base(context) {}
		
		public override string GetPath() {
			return "kingdom_info";
		}
		
		public override string GetRequestBody(Event evt) {
			GetInfoEvent request = (GetInfoEvent)evt;
			JsonNode ids = JsonNode.arr;
			
			// Ids keep their order in the JSON array.
			foreach(string id in request.Ids) {
				JsonNode jsonId = new JsonNode(JsonNode.Type.STRING);
				jsonId.str = id;
				ids.Add(jsonId);
			}
			
			JsonNode body = JsonNode.obj;
			body.AddField("ids", ids);
			
			return body.print();
		}
		
		protected override ResponseEvent GetResponseEvent (JsonNode responseData, bool hasErrors, Event trigger) {
			// On failure no fields are read and an event flagged as failed is returned.
			if(hasErrors) {
				return new GetInfoResponseEvent<Belvevik.Kotr.Model.KingdomInfo.KingdomInfo>("GET_KINGDOM_INFO_RESPONSE", true);
			} else {
				// KingdomInfo is written with its full namespace because inside this command's
				// namespace the bare name resolves to the namespace
				// Belvevik.Kotr.Controller.KingdomInfo.
				Dictionary<string, Belvevik.Kotr.Model.KingdomInfo.KingdomInfo> kingdomInfos = new Dictionary<string, Belvevik.Kotr.Model.KingdomInfo.KingdomInfo>();
				foreach(string idKey in responseData.keys) {
					kingdomInfos.Add(idKey, Belvevik.Kotr.Model.KingdomInfo.KingdomInfo.FromJson(responseData[idKey]));
				}
				return new GetInfoResponseEvent<Belvevik.Kotr.Model.KingdomInfo.KingdomInfo>("GET_KINGDOM_INFO_RESPONSE", kingdomInfos);
			}
		}
	}
}
#pragma warning restore 0618
