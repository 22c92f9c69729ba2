/*
 * Polls the server for player state and tracks the offset between server and local clocks. Update,
 * called regularly, starts a sync when a scheduled request is due or when more than SYNC_FREQUENCY
 * ms have passed since the last successful sync. It skips this during maintenance, while a sync is
 * running, without a session, or before static data is available. The reply goes through
 * GetResponseEvent, which clears the running flag and records the server time. ServerToLocal uses
 * that recorded time to convert server timestamps and throws until the first timed reply.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Service
{
    public class ServerSync : BaseNetCommand
    {
        /// <summary>
        /// The unit is milliseconds, because Update compares it against TotalMilliseconds.
        /// </summary>
        public const float SYNC_FREQUENCY = 10000; // 10 seconds

        protected CustomDateTime _serverTime = CustomDateTime.MinValue;
        /// <summary>
        /// Local UTC time at which _serverTime was recorded; ServerTimeDelta is the difference
        /// between the two.
        /// </summary>
        protected CustomDateTime _serverTimeAsOf = CustomDateTime.MinValue;
        /// <summary>
        /// Blocks further syncs until SyncResponseReceived or ClearSyncs resets it.
        /// </summary>
        protected bool _syncRunning = false;
        protected bool _inMaintenance = false;
        protected CustomDateTime _lastSyncTime = CustomDateTime.MinValue;
        /// <summary>
        /// Kept sorted by ascending Time by AddSyncRequest, so Update only inspects the front.
        /// </summary>
        protected System.Collections.Generic.List<ScheduledSync> _syncRequests = new System.Collections.Generic.List<ScheduledSync>();

        public ServerSync(BaseNetContext context) : base(context)
        {
        }

        public CustomDateTime ServerTime
        {
            get { return _serverTime; }
        }

        public override string GetPath()
        {
            return "get_player_state";
        }

        public override string GetRequestBody(Event evt)
        {
            // A "forced" event sends {"force_sync":true}; every other event sends an empty object.
            if (evt.Type == "forced")
            {
                JsonNode node = new JsonNode(JsonNode.Type.OBJECT);
                node.AddField("force_sync", true);
                return node.print();
            }
            return "{}";
        }

        protected override Belvevik.Kotr.Context.Events.ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            // When server_time is missing, serverTime stays null and SyncResponseReceived only
            // clears the running flag.
            CustomDateTime serverTime = null;
            if (responseData.HasField("server_time"))
                serverTime = KotrContext.Instance.DateTimeFactory.Parse(responseData.GetField("server_time").str);
            else
                Logger.LogCommand(LogLevel.ERROR, "No server_time in sync response");

            SyncResponseReceived(serverTime);

            // SYNC_RESPONSE tells the listeners (the loading screen, the queues) that the
            // player's state has arrived; the reply's parts are already in the model.
            return new Belvevik.Kotr.Context.Events.SyncResponseEvent(hasErrors ? null : KotrContext.Instance.Model.Kingdom, serverTime, hasErrors);
        }

        public void SetServerTime(CustomDateTime serverTime)
        {
            // The server time only moves forward, so an older or equal reply cannot roll the clock
            // back.
            if (serverTime > _serverTime)
            {
                _serverTime = serverTime;
                _serverTimeAsOf = KotrContext.Instance.DateTimeFactory.UtcNow;
            }
        }

        public CustomTimeSpan ServerTimeDelta
        {
            // E.g. server time 12:00:05 recorded at local 12:00:00 gives a delta of +5 s.
            get { return _serverTime - _serverTimeAsOf; }
        }

        public static CustomDateTime ServerToLocal(CustomDateTime serverTime)
        {
            if (serverTime == null)
                return null;

            //adjust the specified server time by the server time delta
            if (KotrContext.Instance.ServerSync.ServerTime == CustomDateTime.MinValue)
            {
                throw new System.Exception(" has not yet synced with server.");
            }
            // With that +5 s delta, server time 12:10:05 maps to local 12:10:00.
            return serverTime - KotrContext.Instance.ServerSync.ServerTimeDelta;
        }

        public void Update()
        {
            CustomDateTime now = KotrContext.Instance.DateTimeFactory.UtcNow;
            bool hasSession = context.RequestMaker.HasSession;

            if (!_inMaintenance && !_syncRunning && hasSession && KotrContext.Instance.Model.StaticModelAvailable)
            {
                bool requestSync = false;
                bool forceSync = false;

                // if any scheduled sync jobs are due, remove them and force a sync
                while (_syncRequests.Count > 0)
                {
                    if (now > _syncRequests[0].Time)
                    {
                        // If several requests are due, the Force flag of the last one removed
                        // wins. E.g. due requests [force, non-force] give a non-forced sync.
                        forceSync = _syncRequests[0].Force;
                        _syncRequests.RemoveAt(0);
                        requestSync = true;
                    }
                    else
                        break;
                }

                CustomTimeSpan elapsed = now - _lastSyncTime;
                // Periodic syncing only starts once a reply has set _lastSyncTime; before that
                // only scheduled requests can start a sync.
                bool shouldUpdateFromServer = (_lastSyncTime != CustomDateTime.MinValue) && (elapsed.TotalMilliseconds > SYNC_FREQUENCY);
                if (requestSync || shouldUpdateFromServer)
                {
                    base.Execute(new Event(forceSync ? "forced" : ""));
                    // Set after Execute, and it stays set until a reply or ClearSyncs, so Update
                    // cannot issue overlapping syncs.
                    _syncRunning = true;
                }
            }
        }

        public void ClearSyncs()
        {
            // Lifts both gates; in this class, this is the only way to leave maintenance.
            _syncRunning = false;
            _inMaintenance = false;
        }

        public void SetMaintenance()
        {
            _inMaintenance = true;
        }

        public void SyncResponseReceived(CustomDateTime serverTime)
        {
            _syncRunning = false;
            if (serverTime != null)
            {
                Logger.LogCommand(LogLevel.DEBUG, "Sync response recieved, server time is: " + serverTime.ToString());
                _lastSyncTime = KotrContext.Instance.DateTimeFactory.UtcNow;
                SetServerTime(serverTime);
            }
        }

        public void AddSyncRequest(ScheduledSync sync)
        {
            CustomDateTime now = KotrContext.Instance.DateTimeFactory.UtcNow;
            // Requests at or before the current time are dropped rather than run at once.
            if (sync.Time > now)
            {
                Logger.LogCommand(LogLevel.DEBUG, "Adding new sync time." + sync.Time.ToString());
                _syncRequests.Add(sync);
                Logger.LogCommand(LogLevel.DEBUG, "Pending sync job count: " + _syncRequests.Count);
                // Re-sorting after each add keeps the earliest due request at index 0 for Update.
                _syncRequests.Sort(delegate(ScheduledSync a, ScheduledSync b) { return a.Time.CompareTo(b.Time); });
            }
            else
            {
                Logger.LogCommand(LogLevel.DEBUG, "Discarding sync request as it is in the past.");
            }
        }
    }
}
