/*
 * Looks up alliance details for a list of alliance ids and returns them keyed by id.
 * GetRequestBody sends the ids as a JSON string array under "ids". GetResponseEvent parses each
 * top-level key of the reply into an AllianceInfo and also checks the kingdom's own alliance
 * against the reply.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context.Events.Info;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Info;

namespace Belvevik.Kotr.Controller.Info {
	public class GetAllianceInfoCommand:BaseNetCommand {
		public GetAllianceInfoCommand(BaseNetContext context) : base(context) {}
		
		public override string GetPath() {
			return "alliance/list";
		}
		
		public override string GetRequestBody(Event evt) {
			GetInfoEvent request = (GetInfoEvent)evt;
			JsonNode ids = JsonNode.arr;
			
			foreach(string id in request.Ids) {
				JsonNode jsonId = new JsonNode(JsonNode.Type.STRING);
				jsonId.str = id;
				ids.Add(jsonId);
			}
			
			JsonNode body = JsonNode.obj;
			body.AddField("ids", ids);
			
			return body.print();
		}

		protected override Belvevik.Kotr.Context.Events.ResponseEvent GetResponseEvent (JsonNode responseData, bool hasErrors, Event trigger) {
			if(hasErrors) {
				return new GetInfoResponseEvent<AllianceInfo>("GET_ALLIANCE_INFO_RESPONSE", true);
			} else {
				Dictionary<string, AllianceInfo> allianceInfos = new Dictionary<string, AllianceInfo>();
				// Each top-level key of the reply is used as an alliance id; Dictionary.Add throws
				// if the same key appears twice.
				foreach(string idKey in responseData.keys) {
					AllianceInfo allianceInfo = AllianceInfo.FromJson(responseData[idKey]);
					allianceInfos.Add(idKey, allianceInfo);

					// When the reply covers the kingdom's own alliance and the parsed info is null
					// or ContainsPlayer returns false, the kingdom's alliance is cleared and the
					// settlement service is passed the updated model.
					if(KotrContext.Instance.Model.Kingdom.Alliance == idKey) {
						bool playerFound = (allianceInfo != null) && (allianceInfo.ContainsPlayer());
						if(!playerFound) {
							KotrContext.Instance.Model.Kingdom.Alliance = null;
							ISettlementService settlementService = (ISettlementService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.SETTLEMENT_SERVICE);
							settlementService.Update(KotrContext.Instance.Model);
						}
					}
				}
				return new GetInfoResponseEvent<AllianceInfo>("GET_ALLIANCE_INFO_RESPONSE", allianceInfos);
			}
		}
	}
}
