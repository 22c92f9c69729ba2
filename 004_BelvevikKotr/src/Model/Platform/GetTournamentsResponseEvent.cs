/*
 * Response event for the tournaments list: the Tournaments constructor carries the result, while
 * the parameterless one passes true to the base and leaves Tournaments null.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;

namespace Belvevik.Kotr.Model.Platform
{
    public class GetTournamentsResponseEvent : ResponseEvent
    {
        public GetTournamentsResponseEvent() : base(EventTypes.GET_TOURNAMENTS_RESPONSE, true)
        {
        }

        public GetTournamentsResponseEvent(Tournaments tournaments) : base(EventTypes.GET_TOURNAMENTS_RESPONSE)
        {
            this.Tournaments = tournaments;
        }

        public Tournaments Tournaments { get; protected set; }
    }
}
