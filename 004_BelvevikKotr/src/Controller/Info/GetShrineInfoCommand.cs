/*
 * Fetches shrine details for a list of shrine ids, sending them as {"ids":[...]}, and returns each
 * reply field parsed by ShrineInfo.FromJson, keyed by the field name.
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
namespace Belvevik.Kotr.Controller.Info {
	public class GetShrineInfoCommand:BaseNetCommand {
		public GetShrineInfoCommand(BaseNetContext context) : base(context) {}

		public override string GetPath() {
			return "shrine";
		}

		public override	string GetRequestBody(Event evt) {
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

		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger) {
			if(hasErrors) {
				// On failure no reply fields are read and the event carries only the error flag.
				return new GetInfoResponseEvent<ShrineInfo>("GET_SHRINE_INFO_RESPONSE", hasErrors);
			} else {
				Dictionary<string, ShrineInfo> shrineInfos = new Dictionary<string, ShrineInfo>();
				// Field names of the reply are used as dictionary keys as they stand; Add throws
				// if the same name appears twice.
				foreach(string idKey in responseData.keys) {
					shrineInfos.Add(idKey, ShrineInfo.FromJson(responseData[idKey]));
				}
				return new GetInfoResponseEvent<ShrineInfo>("GET_SHRINE_INFO_RESPONSE", shrineInfos);
			}
		}
	}
}
#pragma warning restore 0618
