/*
 * Requests tournament user rankings for a list of user ids, a round and an Id.
 */
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class GetTournamentUserRankingsEvent : Event
    {
        private int instanceId;
        private string userId;

        public GetTournamentUserRankingsEvent(string id, List<string> users, int instanceId, string userId, int round)
            : base(EventTypes.GET_TOURNAMENT_USER_RANKINGS_REQUEST)
        {
            Id = id;
            UserId = userId;
            // The list is stored by reference, so later changes the caller makes to it show up in
            // the event.
            Users = users;
            InstanceId = instanceId;
            Round = round;
        }

        public string Id { get; protected set; }
        public List<string> Users { get; protected set; }
        /// <summary>
        /// InstanceId and UserId are protected and write-only, so outside code can read only Id,
        /// Users and Round.
        /// </summary>
        protected int InstanceId { set { instanceId = value; } }
        protected string UserId { set { userId = value; } }
        public int Round { get; protected set; }
    }
}
