/*
 * Reports a game session instance to the accounts service as a POST. The path nests the game
 * session id under the master session id. The reply only decides whether TrackSessionResponseEvent
 * has its error flag set.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Context.Platform.Events;

namespace Belvevik.Kotr.Controller
{
    public class SessionTrackerCommand : BaseAccountsCommand
	{		
		public SessionTrackerCommand(BaseNetCommand.BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{		
		}
		
		public override string HttpMethod ()
		{
			return POST_METHOD;
		}
		
		public override string GetRequestBody(global::Belvevik.RoboPuppy.Event evt)
		{
			// The body is this fixed text rather than JSON, so the session identity travels only
			// in the path.
			return "SessionTrackerCommand";
		}

        public override string GetPath(global::Belvevik.RoboPuppy.Event evt)
        {
            var trackSessionEvt = (TrackSessionEvent)evt;
            // For master id "m1" and game id "g2" the path is "v1/sessions/m1/instances/g2".
            return string.Format("v1/sessions/{0}/instances/{1}", trackSessionEvt.MasterSessionId, trackSessionEvt.GameSessionId);
        }
		
		protected override ResponseEvent GetResponseEvent(JsonNode responseData,bool hasErrors)
		{
			if (hasErrors) {
				return new TrackSessionResponseEvent (true);
			}
			return new TrackSessionResponseEvent (false);
			
		}
	}
}
