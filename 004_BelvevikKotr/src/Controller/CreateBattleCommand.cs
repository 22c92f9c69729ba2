/*
 * Starts a battle against another user by sending the chosen commander, the target, the selected
 * districts and the route as a list of map points. A normal reply yields CreateBattleResponseEvent
 * with the error flag, and an override of GetErrorResponseEvent builds a
 * CreateBattleErrorResponseEvent instead.
 */
using System;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Model.WorldMap;
using System.Collections.Generic;

namespace Belvevik.Kotr.Controller
{
    public class CreateBattleCommand : BaseNetCommand
    {
        public CreateBattleCommand(BaseNetContext context) : base(context){ }

        public override string GetPath()
        {
            return "create_battle";
        }

        public override string GetRequestBody(Event evt)
        {
            CreateBattleEvent createEvent = (CreateBattleEvent)evt;

            JsonNode pathNode = new JsonNode(JsonNode.Type.OBJECT);
            JsonNode points = new JsonNode(JsonNode.Type.ARRAY);
            pathNode.AddField("points", points);
            // The path object is built first but attached last, after districts, commander and
            // target.
            foreach(MapPoint p in createEvent.Path.Points){
                JsonNode mpNode = new JsonNode(JsonNode.Type.OBJECT);
                mpNode.AddField("x", p.X);
                mpNode.AddField("y", p.Y);
                points.Add(mpNode);
            }
            JsonNode requestBodyNode = new JsonNode(JsonNode.Type.OBJECT);
            // Each selected district id becomes a bare string element, so districts is an array of
            // strings such as ["a","b"]; an empty selection sends an empty array.
            JsonNode districts = JsonNode.arr;
            foreach(string districtId in createEvent.SelectedDistricts){
                JsonNode jNode = new JsonNode();
                jNode.str = districtId;
                districts.Add(jNode);
            }
            requestBodyNode.AddField("districts", districts);
            requestBodyNode.AddField("commander_id", createEvent.CommanderId);
            requestBodyNode.AddField("target_user_id", createEvent.TargetUserId);
            requestBodyNode.AddField("path", pathNode);

            return requestBodyNode.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            return new CreateBattleResponseEvent (hasErrors);
        }
        /// <summary>
        /// The error list is not inspected; the event is built with the error flag set and zero for
        /// both ap and food.
        /// </summary>
        protected override ResponseEvent GetErrorResponseEvent(List<Belvevik.Kotr.Model.KOTRError> errors)
        {
            float ap = 0;
            float food = 0;
            return new CreateBattleErrorResponseEvent (true, ap, food);
        }
    }
}
