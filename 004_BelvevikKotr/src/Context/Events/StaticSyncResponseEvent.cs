/*
 * Wraps a static model in a response event whose id is always "STATIC_SYNC_RESPONSE", passing the
 * error flag to the base class.
 */
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Context.Events
{
    public class StaticSyncResponseEvent : ResponseEvent
    {
        private StaticModel _model;

        public StaticSyncResponseEvent(StaticModel model) : this(model, false) { }

        /// <summary>
        /// Builds a response with no model, so Model returns null.
        /// </summary>
        public StaticSyncResponseEvent(bool hasErrors) : this(null, hasErrors) { }

        public StaticSyncResponseEvent(StaticModel model, bool hasErrors) : base("STATIC_SYNC_RESPONSE", hasErrors)
        {
            _model = model;
        }

        public StaticModel Model { get { return _model; } }
    }
}
