using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events
{
    public abstract class ResponseEvent : Event
    {
        public ResponseEvent(string eventId, bool hasErrors) : base(eventId)
        {
            Error = hasErrors;
        }

        /// <summary>
        /// Defaults to no error; subclasses supply their own fixed event id.
        /// </summary>
        public ResponseEvent(string eventId) : this(eventId, false) { }

        /// <summary>
        /// Returns true if the response returned an error
        /// </summary>
        public bool Error { get; private set; }
    }
}
