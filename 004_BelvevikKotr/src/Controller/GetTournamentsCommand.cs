/*
 * Fetches the tournament list for one instance and user with an HTTP GET and wraps the parsed list
 * in a response event. Execute fills the two path slots with InstanceId and UserId, appends the
 * query from GetRequestBody, and sends it with ResponseHandler as the callback.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller{
	public class GetTournamentsCommand : BaseNetCommand
	{
		public GetTournamentsCommand(BaseNetContext context) : base(context)
		{
		}

		public override string GetPath()
		{
			return "v1/tournaments/kotr/{0}/{1}";
		}

		public override void Execute(Event evt)
		{
			//grab the data out of the network event
			var request = (GetTournamentsEvent)evt;
			var finishedPath = String.Format("{0}{1}?{2}", context.BaseUrl, String.Format(GetPath(), request.InstanceId, request.UserId), GetRequestBody(evt));
			context.RequestMaker.DoGetOnly(finishedPath, ResponseHandler);
		}
		
		public override string GetRequestBody(Event evt)
		{
			var request = (GetTournamentsEvent)evt;
			Dictionary<string, string> body = new Dictionary<string,string>();
			// include_past is always sent, as "1" when past tournaments are wanted and "0"
			// otherwise.
			body.Add("include_past", request.IncludePast ? "1" : "0");
			return Utils.GetUrlEncodedString(body);
		}
		
		private bool HasErrors(JsonNode responseData)
		{
			int responseCode = responseData["code"].i;
			return responseCode == 14 || responseCode >= 500;
		}

		protected override Belvevik.Kotr.Context.Events.ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
		{
			// Either the transport flag or a body code of 14 or 500 and above yields an event
			// without tournaments; otherwise the "tournaments" node is parsed.
			if(hasErrors || HasErrors(responseData))
			{
				return new GetTournamentsResponseEvent();
			}
			else
			{
				return new GetTournamentsResponseEvent(Tournaments.FromJson(responseData["tournaments"]));
			}
		}
	}
}
