/*
 * Loads world map chunks. GetGridCommand sends the chunk coordinates to "get_grid" and parses the
 * reply into a World, which GetGridResponseEvent carries. GetGridResponseCommand takes that event
 * and writes the World into the model unless the event reports an error.
 */
using Newtonsoft.Json;
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Events.WorldMap;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Controller.WorldMap {
    public class GetGridCommand : BaseNetCommand {
        
        public GetGridCommand(BaseNetCommand.BaseNetContext context) : base(context) {
        }

        public override string GetPath() {
            return "get_grid";
        }

        public override string GetRequestBody(RoboPuppy.Event evt) {
            var getGridEvent = evt as GetGridEvent;

            // The body is a bare JSON array with one {"x","y"} object per chunk, so chunks (1,2)
            // and (3,4) give [{"x":1,"y":2},{"x":3,"y":4}].
            JsonNode coordsArr = new JsonNode(JsonNode.Type.ARRAY);
            foreach (MapPoint point in getGridEvent.Chunks) {
                var coordObj = new JsonNode(JsonNode.Type.OBJECT);
                coordObj.AddField("x", point.X);  
                coordObj.AddField("y", point.Y);  
                coordsArr.Add(coordObj);
            }
            return coordsArr.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, RoboPuppy.Event trigger) {
            if(hasErrors) {
                return new GetGridResponseEvent(true);
            }
            return new GetGridResponseEvent(World.FromJson(responseData));
        }
    }

    public class GetGridResponseCommand : global::Belvevik.RoboPuppy.Command {

        public GetGridResponseCommand() {}

		public override void Execute(global::Belvevik.RoboPuppy.Event evt) {
			var gridResEvent = (GetGridResponseEvent)evt;
            // On a failed load UpdateWorld is not called.
            if(gridResEvent.Error) {
                return;
            }
            KotrContext.Instance.Model.UpdateWorld(gridResEvent.World);
        }
    }

}
