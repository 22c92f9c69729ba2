/*
 * Request event of type GET_TOURNAMENT_RESULTS_REQUEST carrying the tournament id, instance, user,
 * round, start and count values. The constructor stores each argument unchanged, and the
 * properties expose them read-only to outside code.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Model.Platform
{
    public class GetTournamentResultsEvent : Event
    {
        public GetTournamentResultsEvent(string id, int instanceId, string userId, int round, int start, int count) : base(Kotr.Context.Platform.Events.EventTypes.GET_TOURNAMENT_RESULTS_REQUEST)
        {
            this.Id = id;
            this.InstanceId = instanceId;
            this.UserId = userId;
            this.Round = round;
            this.Start = start;
            this.Count = count;
        }

        public string Id { get; protected set; }
        public int InstanceId { get; protected set; }
        public string UserId { get; protected set; }
        public int Round { get; protected set; }
        public int Start { get; protected set; }
        public int Count { get; protected set; }
    }
}
