/*
 * Fetches resource tile details for a list of tile ids and returns them keyed by id in a generic
 * info response event. The request is a JSON object whose "ids" field is an array of strings. The
 * reply is read as an object with one field per id, each parsed by ResourceTileInfo.FromJson.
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
	public class GetResourceTileInfoCommand:BaseNetCommand {
		public GetResourceTileInfoCommand(BaseNetContext context) : base(context) {}

		public override string GetPath() {
			return "resource_tile";
		}
		
		public override string GetRequestBody(Event evt) {
			GetInfoEvent request = (GetInfoEvent)evt;
			JsonNode ids = JsonNode.arr;
			
			// Each id is wrapped in its own string node, so ids t1 and t2 become
			// {"ids":["t1","t2"]}.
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
			// Failure yields an event with no entries, tagged with the same response name as
			// success.
			if(hasErrors) {
				return new GetInfoResponseEvent<ResourceTileInfo>("GET_RESOURCE_TILE_INFO_RESPONSE", hasErrors);
			} else {
				Dictionary<string, ResourceTileInfo> resourceTileInfos = new Dictionary<string, ResourceTileInfo>();
				foreach(string idKey in responseData.keys) {
					resourceTileInfos.Add(idKey, ResourceTileInfo.FromJson(responseData[idKey]));
				}
				return new GetInfoResponseEvent<ResourceTileInfo>("GET_RESOURCE_TILE_INFO_RESPONSE", resourceTileInfos);
			}
		}
	}
}
#pragma warning restore 0618
