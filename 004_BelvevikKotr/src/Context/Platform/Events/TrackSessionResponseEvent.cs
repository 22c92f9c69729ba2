/*
 * A tracking reply carries nothing but the error flag passed to the base event.
 */
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class TrackSessionResponseEvent : ResponseEvent
    {
        public TrackSessionResponseEvent(bool hasErrors) 
            : base(EventTypes.TRACK_SESSION_RESPONSE, hasErrors)
        {

        }
    }
}
