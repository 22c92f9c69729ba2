/*
 * Parses a shrine's type, owning user id and map location from JSON and stamps the result with the
 * time it was fetched. FromJson fills each property when its field is present and otherwise logs a
 * warning and keeps a default. IsFresh checks that stamp against the same context clock.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using System;

namespace Belvevik.Kotr.Model.Info
{
    public class ShrineInfo : IInfo
    {

        /// <summary>
        /// Set only by FromJson; an instance made with the public constructor keeps the default
        /// value.
        /// </summary>
        CustomDateTime fetchTime;
        public ShrineInfo ()
        {
        }

        public ShrineTypes Type { get; protected set; }
        public string UserId { get; protected set; }
        public MapPoint Location { get; protected set; }

        public Boolean IsFresh()
        {
            // The comparison is strict: fetched at 10:00:00, the instance is fresh until just
            // before 10:01:00 and stale at exactly 10:01:00.
            return fetchTime + CustomTimeSpan.FromSeconds(60) > KotrContext.Instance.DateTimeFactory.UtcNow;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ShrineInfo);
        }

        public bool Equals(ShrineInfo obj)
        {
            // fetchTime is left out, so two fetches of the same shrine compare equal.
            return (object)obj != null                            &&
                   object.Equals(this.Location, obj.Location)  &&
                   this.Type == obj.Type                       &&
                   this.UserId == obj.UserId                  ;
        }

        public static ShrineInfo FromJson( JsonNode json)
        {
            if (json.type == JsonNode.Type.NULL)
            {
                throw new Exception("ShrineInfo.FromJson recieved null json object");
            }

            string userId = null;
            // FAITH is kept when stype is absent.
            ShrineTypes type = ShrineTypes.FAITH;
            MapPoint location = null;

            // A user_id field that is present but null also takes the warning path and leaves
            // userId null.
            if (json.HasField("user_id") && (object)json.GetNullableField("user_id") != null)
            {
                userId = json.GetNullableField("user_id").str;
            }

            else
            {
                Logger.LogModel(LogLevel.WARN, "Failed to parse ShrineInfo user_id json");
            }

            if (json.HasField("stype"))
            {
                // The stored integer is cast straight to ShrineTypes.
                type = (ShrineTypes) json["stype"].i;
            }

            else
            {
                Logger.LogModel(LogLevel.WARN, "Failed to parse ShrineInfo stype json");
            }

            if (json.HasField("location"))
            {
                location = MapPoint.FromJson(json["location"]);
            }

            else
            {
                Logger.LogModel(LogLevel.WARN, "Failed to parse ShrineInfo location json");
            }

            CustomDateTime fetchTime = KotrContext.Instance.DateTimeFactory.UtcNow;

            return new ShrineInfo() { UserId = userId, Type = type, Location = location, fetchTime = fetchTime };
        }
    }
}
