/*
 * Bundles the parameters of a leaderboard query: which boards, the kind of request, the account
 * and instance, a filter, a Start and Count window, a player-level restriction and a realm.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class LeaderboardsRequest : Event
    {
        /// <summary>
        /// Nine positional arguments are copied as given, with no range checks. Several share a
        /// type (instanceId, start and count are ints; accountId and realmId are strings), so a
        /// swapped pair still compiles. typeList is kept by reference.
        /// </summary>
        public LeaderboardsRequest(List<LeaderboardType> typeList, LeaderboardRequestType requestType, string accountId, int instanceId, LeaderboardFilterType filterType, int start, int count, bool limitToPlayerLevel, string realmId)
            : base(EventTypes.LEADERBOARD_REQUEST)
        {
            LeaderboardTypeList = typeList;
            RequestType = requestType;
            AccountId = accountId;
            InstanceId = instanceId;
            FilterType = filterType;
            Start = start;
            Count = count;
            LimitToPlayerLevel = limitToPlayerLevel;
            RealmId = realmId;
        }

        public string AccountId { get; protected set; }
        public int InstanceId { get; protected set; }
        public LeaderboardFilterType FilterType { get; protected set; }
        public List<LeaderboardType> LeaderboardTypeList { get; protected set; }
        public LeaderboardRequestType RequestType { get; protected set; }
        public int Start { get; protected set; }
        public int Count { get; protected set; }
        public bool LimitToPlayerLevel { get; protected set; }
        public string RealmId { get; protected set; }
    }
}
