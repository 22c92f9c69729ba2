/*
 * Returns a UserRanking; the flag-only constructor leaves it null.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model.Platform;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class UserRankingResponse : ResponseEvent
    {
        private LeaderboardRequestType requestType;

        public UserRankingResponse(UserRanking userRanking, LeaderboardRequestType requestType)
            : base(EventTypes.USER_RANKING_RESPONSE)
        {
            UserRanking = userRanking;
            RequestType = requestType;
        }

        public UserRankingResponse(bool hasErrors)
            : base(EventTypes.USER_RANKING_RESPONSE, hasErrors)
        {
        }

        public UserRanking UserRanking { get; protected set; }
        /// <summary>
        /// RequestType is protected and has only a setter, so outside code cannot read back the
        /// request type given to the constructor, unlike LeaderboardsResponse.
        /// </summary>
        protected LeaderboardRequestType RequestType { set { requestType = value; } }
    }
}
