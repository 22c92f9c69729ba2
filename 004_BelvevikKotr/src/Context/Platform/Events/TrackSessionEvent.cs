/*
 * Sends a master session id together with a game session id for session tracking. Both are stored
 * as given and nothing else is sent.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class TrackSessionEvent : Event
    {
        public TrackSessionEvent(string masterSessionId, string gameSessionId)
            : base(EventTypes.TRACK_SESSION_REQUEST)
        {
            MasterSessionId = masterSessionId;
            GameSessionId = gameSessionId;
        }

        public string MasterSessionId { get; protected set; }
        public string GameSessionId { get; protected set; }
    }
}
