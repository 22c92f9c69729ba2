/*
 * Caches IInfo records of type T by ID and batches lookups for missing or stale IDs into one
 * network request. Request answers from the cache when the record is fresh. Otherwise it stores
 * the callback under the ID and pushes the ID onto requestedIds, and scheduleRequest starts a
 * coroutine that later dispatches every queued ID in a single GetInfoEvent. InfoResponseHandler is
 * mapped on the context for the response event type; it refreshes the cache, runs and clears the
 * waiting callbacks, and queues the next batch. Every call to scheduleRequest is guarded by
 * requestInProgress, so at most one batch is outstanding at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Belvevik.Kotr.Api;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events.Info;
using Belvevik.Kotr.Controller;
using Newtonsoft.Json;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Utility.CrossPlatform;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context.Platform;


namespace Belvevik.Kotr.Service
{
    public class InfoService<T> : BaseService, IInfoService<T> where T : IInfo
    {
        /// <summary>
        /// Set by scheduleRequest and cleared only when a response is handled, so IDs pushed in the
        /// meantime wait for the next batch instead of starting a second coroutine.
        /// </summary>
        private bool requestInProgress = false;
        /// <summary>
        /// IDs for the next batch; the coroutine copies them into the GetInfoEvent and then clears
        /// the stack.
        /// </summary>
        private Stack<string> requestedIds = new Stack<string>();
        /// <summary>
        /// IDs with waiting callbacks that a handled response did not include.
        /// </summary>
        private HashSet<string> unansweredIds = new HashSet<string>();
        /// <summary>
        /// Static, so every InfoService shares one starter; each constructor overwrites it with the
        /// context's starter.
        /// </summary>
        private static ICoroutineStarter _coroutineStarter;
        /// <summary>
        /// When false, Request still answers fresh cache hits but drops every other call without
        /// storing its callback.
        /// </summary>
        private bool acceptCallbacks = true;
        private string _requestEventType;
        private EventBus EventBus { get; set; }
        private KotrModel _model {set {gh = value;}}
        private Dictionary<string, T> Cache { get; set; }
        private Dictionary<string, List<InfoRecievedCallback<T>>> requests { get; set; }

        private KotrModel gh;

        /// <summary>
        /// Each instance gets its own EventBus that carries only the request command, while the
        /// response handler is registered on the shared context.
        /// </summary>
        public InfoService(KotrContext context, string requestEventType, string requestEventResponseType, BaseNetCommand command) : base(context) {
            EventBus = new EventBus();
            Cache = new Dictionary<string, T>(1000);
            requests = new Dictionary<string, List<InfoRecievedCallback<T>>>();
            _requestEventType=requestEventType;
            EventBus.MapCommand(requestEventType, command);
            context.MapHandler(requestEventResponseType, InfoResponseHandler);

            _coroutineStarter=KotrContext.Instance.CoroutineStarter;
        }

        public override void Update(KotrModel model)
        {
            _model =model;
        }
        /// <summary>
        /// A fresh cached record goes to the callback synchronously, before Request returns, and
        /// forceFresh bypasses the cache. For an ID that is already waiting, the callback is
        /// appended, and the ID is queued again only if the last response left it unanswered, so an
        /// ID that is in flight is not requested twice.
        /// </summary>
        public void Request(string user_id, InfoRecievedCallback<T> callback, bool forceFresh = false) {
            T player = default(T);
            Cache.TryGetValue(user_id, out player);
            
            
            if (player != null && player.IsFresh() && !forceFresh)
            {
                DoCallback(user_id, player, callback);
                return;
            }
            if (!acceptCallbacks)
            {
                return;
            }
            if (requests.ContainsKey(user_id))
            {
                requests[user_id].Add(callback);
                if (unansweredIds.Remove(user_id))
                {
                    requestedIds.Push(user_id);
                    if (!requestInProgress)
                    {
                        scheduleRequest();
                    }
                }
                return;
            }
            var listeners = new List<InfoRecievedCallback<T>>();
            listeners.Add(callback);
            requests.Add(user_id, listeners);
            requestedIds.Push(user_id);
            if (requestedIds.Count > 0 && !requestInProgress)
            {
                scheduleRequest();
            }
            
        }

        private void scheduleRequest()
        {
            requestInProgress = true;
            _coroutineStarter.StartCoroutine(delayedRequest());
        }

        /// <summary>
        /// Polls once per frame for 0.3 seconds, so every ID requested in that window shares one
        /// request; copying the stack lists the IDs newest first.
        /// </summary>
        IEnumerator delayedRequest()
        {
            var done = DateTime.UtcNow + TimeSpan.FromSeconds(0.3f);
            while (DateTime.UtcNow < done)
            {
                yield return null;
            }
            if (requestedIds.Count > 0) {
                EventBus.Dispatch (new GetInfoEvent (_requestEventType, new List<string> (requestedIds)));
                requestedIds.Clear ();
            }
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so one failing callback neither stops the others
        /// nor aborts the response loop.
        /// </summary>
        private void DoCallback(string id, T info, InfoRecievedCallback<T> callback)
        {
            try
            {
                callback(id, info);
            }
            catch (Exception e)
            {
                Logger.LogModel(LogLevel.ERROR, string.Format("Error thrown inside callback in InfoService (for ID: {0}), MSG: {1} Stacktrace: {2}", 
                    id, e.Message, e.StackTrace));
            }
        }

        private void InfoResponseHandler(Event evt)
        {
            GetInfoResponseEvent<T> resp = evt as GetInfoResponseEvent<T>;
            // Cleared before the loop so that IDs queued again inside it can schedule the next
            // batch.
            requestInProgress = false;

            foreach (KeyValuePair<string, T> playerInfo in resp.Infos)
            {
                unansweredIds.Remove(playerInfo.Key);
                if (!Cache.ContainsKey(playerInfo.Key))
                {
                    Cache.Add(playerInfo.Key, playerInfo.Value);
                }
                else
                {
                    Cache[playerInfo.Key] = playerInfo.Value;
                }

                if (!requests.ContainsKey(playerInfo.Key))
                {
                    continue;
                }
                // The list is copied because a callback may call Request for the same ID and
                // append to the list. The cache is already updated at that point, so such a call
                // gets the new record if it counts as fresh. Only the copied callbacks are
                // removed, and any added during the loop keep the ID queued.
                var callbacks = new List<InfoRecievedCallback<T>>(requests[playerInfo.Key]);

                foreach (InfoRecievedCallback<T> callback in callbacks)
                {
                    DoCallback(playerInfo.Key, playerInfo.Value, callback);
                }
                foreach (InfoRecievedCallback<T> callback in callbacks)
                {
                    requests[playerInfo.Key].Remove(callback);
                }
                if (requests[playerInfo.Key].Count == 0)
                {
                    requests.Remove(playerInfo.Key);
                }
                else
                {
                    requestedIds.Push(playerInfo.Key);
                    if (!requestInProgress)
                    {
                        scheduleRequest();
                    }
                }
            }
            // Waiting IDs that this response skipped, and that are not queued again, are marked
            // unanswered; a later Request for one of them puts it back on the stack.
            foreach (string pendingId in requests.Keys)
            {
                if (!requestedIds.Contains(pendingId))
                {
                    unansweredIds.Add(pendingId);
                }
            }
            if (requestedIds.Count > 0 && !requestInProgress)
            {
                scheduleRequest();
            }
        }
    }
}
