/*
 * Sends a conquer_shrine_tile request naming the squad and the route to the tile, and reports only
 * the error flag back through ConquerTileResponseEvent.
 */
using System;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.ShrineTiles.Events;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Model.WorldMap;

namespace Belvevik.Kotr.Controller
{
    public class ConquerShrineTileCommand : BaseNetCommand
    {
        public ConquerShrineTileCommand(BaseNetContext context) : base(context){ }

        public override string GetPath()
        {
            return "conquer_shrine_tile";
        }

        public override string GetRequestBody(Event evt)
        {
            ConquerTileEvent createEvent = (ConquerTileEvent)evt;

            JsonNode requestBodyNode = new JsonNode(JsonNode.Type.OBJECT);
            // The squad_id field is filled from the event's CommanderId.
            requestBodyNode.AddField("squad_id", createEvent.CommanderId);

            JsonNode pathNode = new JsonNode(JsonNode.Type.OBJECT);
            requestBodyNode.AddField("path", pathNode);

            JsonNode points = new JsonNode(JsonNode.Type.ARRAY);
            pathNode.AddField("points", points);

            // Points are written in the order the path holds them, each as an object with x and y;
            // a path (3,4) then (3,5) gives points [{x:3,y:4},{x:3,y:5}].
            foreach(MapPoint p in createEvent.Path.Points){
                JsonNode mpNode = new JsonNode(JsonNode.Type.OBJECT);
                mpNode.AddField("x", p.X);
                mpNode.AddField("y", p.Y);
                points.Add(mpNode);
            }

            return requestBodyNode.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            return new ConquerTileResponseEvent (hasErrors);
        }
    }
}
