/*
 * Requests the public paths of the world map, limited to one region when the event names one. The
 * reply's paths are handed to World.UpdatePublicPaths. A GetPublicPathResponseEvent with no data
 * is returned in every case, so listeners learn only that the request finished.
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
    public class GetPublicPathsCommand : BaseNetCommand {
        
        public GetPublicPathsCommand(BaseNetCommand.BaseNetContext context) : base(context) {
        }

        public override string GetPath() {
            return "get_public_paths";
        }

        public override string GetRequestBody(RoboPuppy.Event evt) {
            var pathEvent = evt as GetPublicPaths;
            // Without a region the body is an empty object; with region (2,5) it is
            // {"region_x":2,"region_y":5}.
            if(pathEvent.Region == null) {
                return "{}";
            }
            JsonNode coordsObj = new JsonNode(JsonNode.Type.OBJECT);
            coordsObj.AddField("region_x", pathEvent.Region.X);  
            coordsObj.AddField("region_y", pathEvent.Region.Y);  
            return coordsObj.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, RoboPuppy.Event trigger) {
            // Paths are written straight into World from here, only when the request succeeded
            // and the reply carries "paths".
            var paths = hasErrors ? null : responseData.GetField("paths");
            if(paths != null) {
                World.UpdatePublicPaths(paths);
            }
            return new GetPublicPathResponseEvent();
        }
    }


}
