/*
 * Starts scouting another user. The body names the target user and the scout level and is sent to
 * "initiate_scout". The reply's handler_response object is parsed into a ScoutReport, which is
 * carried by SendScoutResponseEvent.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Scouting;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;
using System;
using UnityEngine;

namespace Belvevik.Kotr.Controller
{
	public class SendScoutCommand : BaseNetCommand
	{
		public SendScoutCommand(BaseNetCommand.BaseNetContext context) : base(context)
		{
		}

		public override string GetPath()
		{
			return "initiate_scout";
		}

        public override string GetRequestBody(global::Belvevik.RoboPuppy.Event evt)
        {
			SendScoutEvent scoutEvent = (SendScoutEvent)evt;
		   
		  	JsonNode jsonNode = new JsonNode(JsonNode.Type.OBJECT);
			jsonNode.AddField("target_user_id", scoutEvent.TargetUserId);
			jsonNode.AddField("scout_level", scoutEvent.ScoutLevel);
			
			return jsonNode.print();
        }

		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, global::Belvevik.RoboPuppy.Event trigger)
		{
			// The report is parsed from handler_response whatever hasErrors says, and the flag is
			// not passed to the event.
			JsonNode jsonNode = responseData.GetField("handler_response");
			ScoutReport report = ScoutReport.FromJson(jsonNode);
			return new SendScoutResponseEvent(report);
		}
	}
}
