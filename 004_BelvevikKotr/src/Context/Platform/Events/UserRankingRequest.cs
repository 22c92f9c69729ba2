/*
 * Asks for a ranking for the given id across a list of leaderboards. It uses the same request,
 * filter and level options as LeaderboardsRequest but has no Start and Count window and no realm.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class UserRankingRequest : Event
    {
        /// <summary>
        /// The argument order differs from LeaderboardsRequest: here the id and request type come
        /// first and the filter comes last. Code that builds both must not copy one call's layout
        /// into the other.
        /// </summary>
        public UserRankingRequest(string id, LeaderboardRequestType type, int instanceId, List<LeaderboardType> leaderboardList, bool limitToPlayerLevel, LeaderboardFilterType filterType)
            : base(EventTypes.USER_RANKING_REQUEST)
        {
            Id = id;
            RequestType = type;
            InstanceId = instanceId;
            LeaderboardList = leaderboardList;
            LimitToPlayerLevel = limitToPlayerLevel;
            FilterType = filterType;
        }

		public string Id { get; protected set; }
        public LeaderboardRequestType RequestType { get; protected set; }
        public int InstanceId { get; protected set; }
        public List<LeaderboardType> LeaderboardList { get; protected set; }
        public bool LimitToPlayerLevel { get; protected set; }
        public LeaderboardFilterType FilterType { get; protected set; }
    }
}
