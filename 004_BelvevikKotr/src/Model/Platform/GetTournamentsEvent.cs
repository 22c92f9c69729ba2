/*
 * Request event of type GET_TOURNAMENTS_REQUEST storing whether past tournaments are included,
 * plus the instance id and user id, exactly as passed to the constructor.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Model.Platform
{
    public class GetTournamentsEvent : Event
    {
        public GetTournamentsEvent(bool includePast, int instanceId, string userId) : base(Kotr.Context.Platform.Events.EventTypes.GET_TOURNAMENTS_REQUEST)
        {
            this.IncludePast = includePast;
            this.InstanceId = instanceId;
            this.UserId = userId;
        }

        public bool IncludePast { get; protected set; }
        public int InstanceId { get; protected set; }
        public string UserId { get; protected set; }
    }
}
