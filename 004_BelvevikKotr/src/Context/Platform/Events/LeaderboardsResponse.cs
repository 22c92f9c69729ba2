/*
 * Returns one Leaderboard and echoes the request type it was built with. The flag-only constructor
 * leaves Leaderboard null and RequestType at the enum's default value.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model.Platform;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class LeaderboardsResponse : ResponseEvent
    {
        public LeaderboardsResponse(Leaderboard leaderboard, LeaderboardRequestType type)
            : base(EventTypes.LEADERBOARD_RESPONSE)
        {
            Leaderboard = leaderboard;
            RequestType = type;
        }

        public LeaderboardsResponse(bool hasErrors) 
            : base(EventTypes.LEADERBOARD_RESPONSE, hasErrors)
        {
        }

        public Leaderboard Leaderboard { get; protected set; }
        public LeaderboardRequestType RequestType { get; protected set; }
    }
}
