/*
 * Holds one path that the server reports, with its two party strings, path type, commander and a
 * TravelPath, and derives arrival timing from it. FromJson turns a JSON array into a list of
 * these. The timing properties move the server start time to local time through ServerSync and
 * compare it with the current UTC time from the date-time factory.
 */
using System;
using System.Collections.Generic;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Service;

using UnityEngine;

namespace Belvevik.Kotr.Model.WorldMap {
    public class PublicPath {

        private PublicPath(string uid, PublicPathType pathType, string attacker, string defender, long travelTime, CustomDateTime travelStartServer, TravelPath path) {
            UID = uid;
            PathType = pathType;
            Attacker = attacker;
            Defender = defender;
            TravelTime = travelTime;
            TravelStartServer = travelStartServer;
            Path = path;
        }

        // Accessors
        public string UID { get; protected set; }
        public PublicPathType PathType { get; protected set; }
        public string Attacker { get; protected set; }
        public int CommanderId { get; protected set; }
        public string Defender { get; protected set; }
        public long TravelTime { get; protected set; }
        public CustomDateTime TravelStartServer { get; protected set; }

        public CustomDateTime TravelStartLocal {
            get { return ServerSync.ServerToLocal(TravelStartServer); }
        }

        public TravelPath Path { get; protected set; }

        public static List<PublicPath> FromJson(JsonNode json) {
            List<PublicPath> pathList = new List<PublicPath>();

            // Null entries in the array are skipped, so the list can be shorter than the JSON
            // array.
            foreach(object o in json.list) {
                JsonNode node = (JsonNode)o;
                if (node.type == JsonNode.Type.NULL) {
                    continue;
                }

                string uid = node.GetField("uid").str;
                string attacker = node.GetField("attacker").str;
                string defender = node.GetField("defender").str;
                PublicPathType pathType = (PublicPathType)node.GetField("path_type").i;
                long travelTime = (long)node.GetField("travel_time").n;
                // travel_start is parsed as a date string; travel_time is a count of seconds, as
                // the timing properties read it.
                CustomDateTime travelStart = KotrContext.Instance.DateTimeFactory.Parse(node.GetField("travel_start").str);
                TravelPath path = TravelPath.FromJson(node.GetField("travel_path"));

                PublicPath p = new PublicPath(uid, pathType, attacker, defender, travelTime, travelStart, path);
                // CommanderId is set here rather than through the private constructor.
                p.CommanderId = node.GetField("commander_id").i;

                pathList.Add(p);
            }

            return pathList;
        }

        public CustomTimeSpan TravelTimeRemaining {
            get {
                // Arrival is start plus TravelTime seconds: a 60 second trip begun 20 seconds ago
                // leaves 40 seconds, and past arrival it returns zero instead of a negative span.
                CustomTimeSpan travelTimeRemaining = TravelStartLocal + CustomTimeSpan.FromSeconds(TravelTime) - KotrContext.Instance.DateTimeFactory.UtcNow;
                if (travelTimeRemaining.Ticks > 0) {
                    return travelTimeRemaining;
                }
                else {
                    return CustomTimeSpan.FromMilliseconds(0);
                }
            }
        }

        public long MillisUntilArrival {
            get {
                return Math.Max(0, TravelTimeRemaining.TotalMilliseconds);
            }
        }

        public float JourneyCompletion {
            get {
                // totalMillis holds the trip length and remainingMillis the time elapsed since
                // departure, both in ticks, so their ratio is the fraction travelled.
                long totalMillis = CustomTimeSpan.FromSeconds(TravelTime).Ticks;
                long remainingMillis = (KotrContext.Instance.DateTimeFactory.UtcNow - TravelStartLocal).Ticks;
                float completion = (float)remainingMillis / (float)totalMillis;

                // Clamped to 0..1: a 100 second trip 25 seconds in gives 0.25, and any time past
                // arrival gives 1.
                if (completion >= 1.0f) {
                    return 1.0f;
                }
                else if (completion <= 0.0f) {
                    return 0.0f;
                }
                else {
                    return completion;
                }
            }
        }

        /// <summary>
        /// Returns the same string as the property it wraps.
        /// </summary>
        public string GetAttacker() {
            return Attacker;
        }
        
        public string GetDefender() {
            return Defender;
        }
    }
}
