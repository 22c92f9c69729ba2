/*
 * Moves the kingdom to another map tile by sending the target coordinates as tile_x and tile_y,
 * and reports only whether the move request failed.
 */
using System;
using Belvevik.Kotr.Context.Events;			
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller {
	public class RelocateKingdomTileCommand:BaseNetCommand {
		public RelocateKingdomTileCommand(BaseNetContext context) : base(context) {}
		
		public override string GetPath() {
			return "relocate_kingdom_position";
		}
		
		public override string GetRequestBody(Event evt) {
			RelocateKingdomTileEvent request = (RelocateKingdomTileEvent)evt;
			JsonNode body = new JsonNode(JsonNode.Type.OBJECT);
			// The two coordinates travel as separate fields of the same object.
			body.AddField("tile_x", request.TileX);
			body.AddField("tile_y", request.TileY);
			
			return body.print();
		}
		
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger) {
			return new RelocateKingdomTileResponse(hasErrors);
		}
	}

}
