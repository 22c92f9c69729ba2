/*
 * Network command that sends a squad along a route to conquer a resource tile, reporting success
 * and failure through separate response events.
 */
using System.Collections.Generic;

using Belvevik.Kotr.ResourceTiles.Events;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Service;

using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.ResourceTiles.Command {
    public class ConquerResourceTileCommand : BaseNetCommand {
        public ConquerResourceTileCommand(BaseNetContext context) : base(context) {
        }

        public override string GetPath() {
            return "conquer_resource_tile";
        }

        public override string GetRequestBody(Event evt) {
            // The cast fails for any event other than ConquerResourceTileEvent.
            ConquerResourceTileEvent e = (ConquerResourceTileEvent)evt;

            // Body shape is {"squad_id", "path": {"points": [{"x", "y"}, ...]}}; unlike the attack
            // request it sends no separate target x and y.
            JsonNode reqRoot = new JsonNode(JsonNode.Type.OBJECT);
            reqRoot.AddField("squad_id", e.CommanderId);

            JsonNode reqPath = new JsonNode(JsonNode.Type.OBJECT);
            reqRoot.AddField("path", reqPath);

            JsonNode reqPathPoints = new JsonNode(JsonNode.Type.ARRAY);
            reqPath.AddField("points", reqPathPoints);

            foreach (MapPoint p in e.Path.Points) {
                JsonNode reqPoint = new JsonNode(JsonNode.Type.OBJECT);
                reqPoint.AddField("x", p.X);
                reqPoint.AddField("y", p.Y);
                reqPathPoints.Add(reqPoint);
            }

            return reqRoot.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger) {
            // Only the error flag is kept; responseData is not read.
            return new ConquerResourceTileResponseEvent(hasErrors);
        }

        protected override ResponseEvent GetErrorResponseEvent(List<KOTRError> errors) {
            // The error list is not inspected; every error reply becomes the same event with
            // hasErrors set.
            return new ConquerResourceTileErrorResponseEvent(true);
        }
    }
}
