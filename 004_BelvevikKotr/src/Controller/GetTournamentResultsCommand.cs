using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Context.Events;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller
{
	/// <summary>
	/// Fetches tournament standings for an instance, user and tournament through a plain GET, with
	/// paging in the query string.
	/// </summary>
	public class GetTournamentResultsCommand : BaseNetCommand
	{
		public GetTournamentResultsCommand(BaseNetContext context) : base(context)
		{
		}

		public override string GetPath()
		{
			// The placeholders are, in order, instance id, user id and tournament id.
			return "v1/tournaments/kotr/{0}/{1}/{2}";
		}

		public override void Execute(Event evt)
		{
			GetTournamentResultsEvent gtrEvt = (GetTournamentResultsEvent)evt;
			// Doesn't use the request builder, or bother with the instance_id
			// Current instance_id is passed in to keep with league requirements
			// That means requests will make it to the server using the correct
			// current tournament (there is no script level override to workaround
			// this like most other requests have)
			// The returned ranking will be for the instance specified in the url
			string requestUrl = string.Format("{0}{1}?{2}", context.BaseUrl,
			                                  string.Format(this.GetPath(),
			                                                gtrEvt.InstanceId,
			                                                gtrEvt.UserId,
			                                                gtrEvt.Id),
                                              this.GetRequestBody(evt));

			context.RequestMaker.DoGetOnly(requestUrl,
			                               this.ResponseHandler);
		}

		public override string GetRequestBody(Event evt)
		{
			GetTournamentResultsEvent gtrEvt = (GetTournamentResultsEvent)evt;
			System.Collections.Generic.Dictionary<string, string> reqDict = new System.Collections.Generic.Dictionary<string, string>();
			// A round of zero or less is left out of the query; start and count are always sent.
			if(gtrEvt.Round > 0)
				reqDict.Add("round", gtrEvt.Round.ToString());
			reqDict.Add("start", gtrEvt.Start.ToString());
			reqDict.Add("count", gtrEvt.Count.ToString());

			return Utils.GetUrlEncodedString(reqDict);
		}

		private bool HasErrors(JsonNode responseData)
		{
			int rCode = responseData["code"].i;
			// A reply can arrive without the transport flagging an error, yet still carry code 14
			// or any code of 500 or above; both count as failure.
			return(rCode == 14 || rCode >= 500);
		}

		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
		{
			if (hasErrors || HasErrors(responseData))
			{
				// On failure an empty response event is returned and no tournament is parsed.
				return new GetTournamentResultsResponseEvent();
			}
			return new GetTournamentResultsResponseEvent(Tournament.FromJson(responseData["tournament"]["config"],
			                                                          responseData["tournament"]["results"]));
		}
	}
}
