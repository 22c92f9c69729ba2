/*
 * Requests tournament rankings for a chosen set of users with an HTTP GET and turns the reply into
 * a rankings response event. Execute builds the URL from the base URL, the filled-in path and the
 * query from GetRequestBody, then passes it to the request maker with ResponseHandler as the
 * callback. GetResponseEvent later maps the reply, falling back to an empty event on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller{
	public class GetTournamentUserRankingsCommand : BaseNetCommand
	{
		public GetTournamentUserRankingsCommand(BaseNetContext context) : base(context)
		{
		}

		public override string GetPath()
		{
			return "v1/tournaments/kotr/{0}/{1}";
		}

		public override void Execute(Event evt)
		{
			//grab the data out of the network event
			var request = (GetTournamentUserRankingsEvent)evt;
			// Users are comma-joined into one path segment, so Id "t7" with users "a" and "b"
			// gives "v1/tournaments/kotr/t7/a,b".
			var users = String.Join(",", request.Users.ToArray());
			var tournFormat = String.Format(GetPath(), request.Id, users);
			var finishedPath = String.Format("{0}{1}?{2}", context.BaseUrl, tournFormat, GetRequestBody(evt));
			context.RequestMaker.DoGetOnly(finishedPath, ResponseHandler);
		}
		
		public override string GetRequestBody(Event evt)
		{
			var request = (GetTournamentUserRankingsEvent)evt;
			Dictionary<string, string> body = new Dictionary<string,string>();
			// A round of zero or less adds nothing, so the query then carries no round filter.
			if(request.Round > 0)
			{
				body.Add("round", request.Round.ToString());
			}
			return Utils.GetUrlEncodedString(body);
		}
		
		private bool HasErrors(JsonNode responseData)
		{
			int responseCode = responseData["code"].i;
			// A body code of 14, or any code of 500 and up, counts as failure even when the
			// transport flag reports none.
			return responseCode == 14 || responseCode >= 500;
		}

		protected override Belvevik.Kotr.Context.Events.ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
		{
			if(hasErrors || HasErrors(responseData))
			{
				return new GetTournamentUserRankingsResponseEvent();
			}
			else
			{
				return new GetTournamentUserRankingsResponseEvent(TournamentRankings.FromJson(responseData["ranking"]));
			}
		}
	}
}
