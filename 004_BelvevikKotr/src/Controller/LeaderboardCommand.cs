/*
 * Requests one or more leaderboards with an HTTP GET and wraps the parsed board in a response
 * event. Execute puts the lower-cased leaderboard type names, joined by commas, into the path.
 * GetRequestBody builds the query string from the request's filters. GetResponseEvent checks for
 * failure and reads the board's kind from the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller{
	public class LeaderboardCommand : BaseNetCommand
	{
		public LeaderboardCommand(BaseNetContext context) : base(context)
		{
		}

		public override string GetPath()
		{
			return "v1/leaderboards/kotr/leaderboards/{0}";
		}

		public override void Execute(Event evt)
		{
			//grab the data out of the network event
			var request = (LeaderboardsRequest)evt;

			var types = new List<string>(request.LeaderboardTypeList.Count);

			// Enum names are lower-cased and comma-joined, so two types give a single path segment
			// of the form "x,y".
			foreach(LeaderboardType type in request.LeaderboardTypeList)
			{
				types.Add(type.ToString().ToLower());
			}

			var modifiedPath = string.Format(GetPath(), string.Join(",", types.ToArray()));

			//construct the fully formed path from the command
			var finishedPath = String.Format("{0}{1}?{2}", context.BaseUrl, modifiedPath, GetRequestBody(evt));

			//use the do get only so we don't retry
			context.RequestMaker.DoGetOnly(finishedPath, ResponseHandler);
		}

		public override string GetRequestBody(Event evt)
		{
			var request = (LeaderboardsRequest)evt;
			Dictionary<string, string> body = new Dictionary<string,string>();
			// instance_id, type and filter are always sent, the last two as lower-cased enum
			// names.
			body.Add("instance_id", request.InstanceId.ToString());
			body.Add("type", request.RequestType.ToString().ToLower());
			body.Add("filter", request.FilterType.ToString().ToLower());
			// match_level is added only when LimitToPlayerLevel is true, so it is sent as "1" or
			// not at all.
			if(request.LimitToPlayerLevel){
				body.Add("match_level", request.LimitToPlayerLevel ? "1" : "0");
			}
			if(!String.IsNullOrEmpty(request.AccountId)){
				body.Add("account_id", request.AccountId);
			}
			// Start, Count, AccountId and RealmId are optional: zero, negative, null or empty
			// values leave the parameter out of the query.
			if (request.Start > 0){
				body.Add("start", request.Start.ToString());
			}
			if (request.Count > 0) {
				body.Add("count", request.Count.ToString());
			}
			if (!String.IsNullOrEmpty(request.RealmId)) {
				body.Add("realm", request.RealmId);
			}
			return Utils.GetUrlEncodedString(body);
		}
		
		private bool HasErrors(JsonNode responseData)
		{
			int responseCode = responseData["code"].i;
			return responseCode == 14 || responseCode >= 500;
		}

		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
		{
			if(hasErrors || HasErrors(responseData))
			{
				return new LeaderboardsResponse(true);
			}
			
			// The kind defaults to PLAYER and stays so when "type" is missing or is neither
			// "player" nor "alliance".
			var lbType = LeaderboardRequestType.PLAYER;
			if(responseData.HasField("type"))
			{
				var type = responseData.GetField("type").str;
				if(type.Equals("player"))
				{
					lbType = LeaderboardRequestType.PLAYER;
				}
				else if(type.Equals("alliance"))
				{
					lbType = LeaderboardRequestType.ALLIANCE;
				}
			}
			
			return new LeaderboardsResponse(Leaderboard.FromJson(responseData), lbType);
		}
	}
}
