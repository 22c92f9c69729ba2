/*
 * Carries a kingdom and the server time in a response event whose id is always "SYNC_RESPONSE";
 * the two-argument constructor reports no error.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Context.Events
{
    public class SyncResponseEvent : ResponseEvent
    {
        private Kingdom _kingdom;
        private CustomDateTime _serverTime;

        public SyncResponseEvent(Kingdom kingdom, CustomDateTime serverTime) : this(kingdom, serverTime, false) { }

        /// <summary>
        /// Stores both values as given, without null checks, even when hasErrors is true.
        /// </summary>
        public SyncResponseEvent(Kingdom kingdom, CustomDateTime serverTime, bool hasErrors) : base("SYNC_RESPONSE", hasErrors)
        {
            _kingdom = kingdom;
            _serverTime = serverTime;
        }

        public Kingdom Kingdom { get { return _kingdom; } }

        public CustomDateTime ServerTime { get { return _serverTime; } }
    }
}
