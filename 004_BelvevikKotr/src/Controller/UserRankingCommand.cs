/*
 * Fetches leaderboard rankings with a GET whose filters travel in the query string. Execute fills
 * the request type and id into the path, appends the URL-encoded parameters from GetRequestBody
 * after "?", and calls DoGetOnly with no body or headers. GetResponseEvent treats transport errors
 * and certain reply codes as failure. Otherwise it parses the rankings along with whether they are
 * player or alliance rankings.
 */
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Newtonsoft.Json;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Controller
{
	public class UserRankingCommand : BaseNetCommand
	{	
		public UserRankingCommand (BaseNetCommand.BaseNetContext context) : base (context)
		{
		}
		
		public override string GetPath ()
		{
            return "v1/leaderboards/kotr/{0}/{1}";
		}
		
		public override void Execute (global::Belvevik.RoboPuppy.Event evt)
		{
			UserRankingRequest rankingRequest = (UserRankingRequest)evt;
            // For request type PLAYER and id 42 the path is "v1/leaderboards/kotr/player/42",
            // because enum names are lowercased.
            string path = string.Format(GetPath(), rankingRequest.RequestType.ToString().ToLower(), rankingRequest.Id);
            string body = GetRequestBody(evt);
            this.context.RequestMaker.DoGetOnly(string.Format("{0}{1}?{2}", this.context.BaseUrl, path, body), new ResponseHandlerDelegate(this.ResponseHandler));
		}
		
		/// <summary>
		/// The result is a URL-encoded query string, and Execute places it after the "?" rather
		/// than sending it as a body.
		/// </summary>
		public override string GetRequestBody (global::Belvevik.RoboPuppy.Event evt)
		{
			UserRankingRequest rankingRequest = (UserRankingRequest)evt;

            var urlParams = new Dictionary<string, string>();
            urlParams.Add("instance_id", rankingRequest.InstanceId.ToString());
            urlParams.Add("filter", rankingRequest.FilterType.ToString().ToLower());
            // leaderboards is sent only when at least one is listed, as a comma-joined list of
            // lowercased enum names.
            if (rankingRequest.LeaderboardList.Count > 0) {
                List<string> leaderboards = new List<string>(rankingRequest.LeaderboardList.Count);
                foreach(LeaderboardType type in rankingRequest.LeaderboardList) {
                    leaderboards.Add(type.ToString().ToLower());
                }
                urlParams.Add("leaderboards", string.Join(",", leaderboards.ToArray()));
            }

            // match_level is added only when LimitToPlayerLevel is true, so it is either sent as
            // "1" or not sent at all.
            if (rankingRequest.LimitToPlayerLevel) {
                urlParams.Add("match_level", rankingRequest.LimitToPlayerLevel ? "1" : "0");
            }
            
            return Utils.GetUrlEncodedString(urlParams);
		}

        private bool HasErrors(JsonNode responseData)
        {
            int code = responseData["code"].i;
            // A reply code of 14, or any code of 500 or above, counts as an error even when the
            // transport succeeded.
            if(code == 14 || code >= 500) {
                return true;
            }
            return false;
        }
		
		protected override ResponseEvent GetResponseEvent(JsonNode responseData,bool hasErrors, global::Belvevik.RoboPuppy.Event trigger)
		{
			if (hasErrors || HasErrors(responseData)) {
				return new UserRankingResponse(true);
			}

            // The type defaults to PLAYER. Only "alliance" switches it, and any other or missing
            // type stays PLAYER.
            var type = LeaderboardRequestType.PLAYER;
            if(responseData.HasField("type")) {
                var typeName = responseData.GetField("type").str;
                if(typeName.Equals("player")) {
                    type = LeaderboardRequestType.PLAYER;    
                }else if(typeName.Equals("alliance")) {
                    type = LeaderboardRequestType.ALLIANCE;
                }
            }

            return new UserRankingResponse(UserRanking.FromJson(responseData), type);
		}
	}
}
