/*
 * Parses the tournament list from JSON and classifies each tournament by the current time.
 * Tournaments.FromJson builds one Tournament per top-level key, stores it both by key and in a
 * list, and sorts the list with TournamentComparer, which asks each TournamentTime for its
 * RunningMode and TimeRemaining. Those two properties read the clock from KotrContext on every
 * access and shift the schedule timestamps from server to local time, so a tournament's mode and
 * sort position can change between calls without any data changing. Segments, rewards and ranking
 * rows are parsed by nested FromJson methods, some of which skip JSON null entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Pve;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model.Platform
{
    /// <summary>
    /// Orders tournaments by the integer values of their running modes; only when both are RUNNING
    /// does it compare time remaining, so the one ending soonest comes first. Two tournaments in
    /// the same non-running mode compare equal.
    /// </summary>
    public class TournamentComparer : IComparer<Tournament>
    {
        public int Compare(Tournament x, Tournament y)
        {
            TournamentRunningMode xMode = x.TimeInfo.RunningMode;
            TournamentRunningMode yMode = y.TimeInfo.RunningMode;

            if (xMode == TournamentRunningMode.RUNNING && yMode == TournamentRunningMode.RUNNING)
            {
                return x.TimeInfo.TimeRemaining.CompareTo(y.TimeInfo.TimeRemaining);
            }

            return ((int) xMode).CompareTo((int) yMode);
        }
    }

    /// <summary>
    /// Ranking rows keyed by each row's Id.
    /// </summary>
    public class TournamentRankings
    {
        public TournamentRankings(Dictionary<string, RankingRow> rankings)
        {
            Rankings = rankings;
        }

        public Dictionary<string, RankingRow> Rankings { get; protected set; }

        public static TournamentRankings FromJson(JsonNode json)
        {
            var rankings = new Dictionary<string, RankingRow>();

            foreach(JsonNode n in json.list)
            {
                RankingRow row = RankingRow.FromJson(n);
                // Dictionary.Add throws ArgumentException if two rows share an Id, so one
                // duplicate aborts the whole parse.
                rankings.Add(row.Id, row);
            }

            return new TournamentRankings(rankings);
        }
    }

    /// <summary>
    /// Holds the same Tournament objects twice, by JSON key and in sorted order; FromJson fills
    /// both collections together.
    /// </summary>
    public class Tournaments
    {
        public Tournaments(Dictionary<string, Tournament> tournamentsDict, List<Tournament> tournamentList)
        {
            TournamentsDict = tournamentsDict;
            TournamentList = tournamentList;
        }

        public Dictionary<string, Tournament> TournamentsDict { get; protected set; }
        public List<Tournament> TournamentList { get; protected set; }

        /// <summary>
        /// Returns a new list, in TournamentList order, of the tournaments that are RUNNING at the
        /// moment of the call; its capacity covers the case where all are running.
        /// </summary>
        public List<Tournament> GetActiveTournaments()
        {
            var activeTournaments = new List<Tournament>(TournamentList.Count);

            foreach (Tournament tournament in TournamentList)
            {
                if (tournament.TimeInfo.RunningMode == TournamentRunningMode.RUNNING)
                {
                    activeTournaments.Add(tournament);
                }
            }

            return activeTournaments;
        }

        /// <summary>
        /// Sums the segment counts over all tournaments. A tournament parsed without a "segments"
        /// field has null Segments and adds nothing to the count.
        /// </summary>
        public int TotalSegmentCount
        {
            get
            {
                int count = 0;

                foreach(var tourney in TournamentList)
                {
                    count += (tourney.Segments == null) ? 0 : tourney.Segments.Segments.Count;
                }

                return count;
            }
        }

        /// <summary>
        /// Each key of the JSON object becomes the dictionary key, while the tournament's own Id
        /// comes from config_id and need not match it. No results JSON is passed here, so each
        /// Tournament built this way has an empty Results list.
        /// </summary>
        public static Tournaments FromJson(JsonNode json)
        {
            var jsonKeys = json.keys;
            var tournamentsDict = new Dictionary<string, Tournament>(jsonKeys.Count);
            var tournamentList = new List<Tournament>(jsonKeys.Count);

            foreach (string key in jsonKeys)
            {
                JsonNode tourneyJson = json[key];
                var thisTourney = Tournament.FromJson(tourneyJson);
                tournamentsDict.Add(key, thisTourney);
                tournamentList.Add(thisTourney);
            }

            // Sorted once, at parse time; since modes depend on the current clock, this class does
            // not re-sort when a tournament later changes mode.
            tournamentList.Sort(new TournamentComparer());

            return new Tournaments(tournamentsDict, tournamentList);
        }
    }

    public class Tournament
    {
        public Tournament(TournamentTime timeInfo, string name, string leaderboardName, LeaderboardRequestType requestType, string id,
                            string description, string longDescription, TournamentSegments segments, List<RankingRow> results)
        {
            Id = id;
            TimeInfo = timeInfo;
            Name = name;
            LeaderboardName = leaderboardName;
            LeaderboardRequestType = requestType;
            Description = description;
            LongDescription = longDescription;
            Segments = segments;
            Results = results;
        }

        /// <summary>
        /// resultsJson is optional; when it is null, Results is an empty list rather than null.
        /// </summary>
        public static Tournament FromJson(JsonNode json, JsonNode resultsJson = null)
        {
            TournamentTime time = TournamentTime.FromJson(json["schedule"]);
            string name = json["name"].str;
            string source = json["source"].str;

            // Only the text before the first ':' is kept, as LeaderboardName: e.g.
            // "alliance:power" gives "alliance", and a source with no ':' is kept whole.
            var splitSource = source.Split(':');
            string leaderboardTypeString = splitSource[0];

            // The request type is fixed to PLAYER whatever the source says.
            var rType = LeaderboardRequestType.PLAYER;

            string id = json["config_id"].str;
            string description = json["desc"].str;
            // A missing desc_long and a JSON null desc_long both become an empty string.
            string longDescription = (json.HasField("desc_long") && json["desc_long"].type != JsonNode.Type.NULL) ? json["desc_long"].str : string.Empty;
            // Without a segments field Segments is null, so callers must check it before use.
            TournamentSegments segments = (json.HasField("segments")) ? TournamentSegments.FromJson(json["segments"]) : null;

            var results = new List<RankingRow>();
            if(resultsJson != null)
            {
                ArrayList resultsArray = resultsJson.list;
                results.Capacity = resultsArray.Count;

                if (resultsArray.Count > 0)
                {
                    foreach (JsonNode row in resultsArray)
                    {
                        if (row.type == JsonNode.Type.NULL)
                        {
                            //null player
                            continue;
                        }

                        results.Add(RankingRow.FromJson(row));
                    }
                }
            }



            return new Tournament(time, name, leaderboardTypeString, rType, 
                                    id, description, longDescription, segments, results);

        }

        public TournamentTime TimeInfo { get; protected set; }
        public string Id { get; protected set; }
        public string Name { get; protected set; }
        public string LeaderboardName { get; protected set; }
        public LeaderboardRequestType LeaderboardRequestType { get; protected set; }
        public string Description { get; protected set; }
        public string LongDescription { get; protected set; }
        public TournamentSegments Segments { get; protected set; }
        //rankings
        public List<RankingRow> Results { get; protected set; }
    }


    /// <summary>
    /// Holds the schedule timestamps sent by the server; only Delay, Display and RoundStart are
    /// readable, and RunningMode treats Display, not the end timestamp, as the close of the running
    /// phase.
    /// </summary>
    public class TournamentTime
    {
        private long _announce;
	    private long _roundEnd;
        private long? _nextRoundStart;

        public TournamentTime(long announce, long delay, long display, long roundEnd, long roundStart, long? nextRoundStart)
        {
            Announce = announce;
            Delay = delay;
            Display = display;
            RoundEnd = roundEnd;
            RoundStart = roundStart;
            NextRoundStart = nextRoundStart;
        }

        private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Counts the value as seconds after the Unix epoch in UTC, then shifts it from server to
        /// local time through ServerSync so it can be compared with DateTimeFactory.UtcNow.
        /// </summary>
        private CustomDateTime ConvertLocalTimestamp(long millis)
        {
            var ctime = new CustomDateTime(EPOCH.AddSeconds(millis));
            return ServerSync.ServerToLocal(ctime);
        }

        public TournamentRunningMode RunningMode
        {
            get
            {
                CustomDateTime serverTime = KotrContext.Instance.DateTimeFactory.UtcNow;   //already local
                CustomDateTime startTime = ConvertLocalTimestamp(RoundStart);
                // Both boundaries are shifted to local time like the clock reading, so the server
                // clock offset cancels out in the differences below.
                CustomDateTime endTime = ConvertLocalTimestamp(Display);

                CustomTimeSpan msSinceTourneyEnd = serverTime - endTime;
                CustomTimeSpan msSinceTourneyStart = serverTime - startTime;
               
                // Running spans start inclusive to Display exclusive: with start at 100 s and
                // Display at 200 s, a now of 100 s is RUNNING and a now of 200 s is FINISHED.
                if (msSinceTourneyStart.TotalMilliseconds >= 0 && msSinceTourneyEnd.TotalMilliseconds < 0)
                {
                    //we're currently running
                    return TournamentRunningMode.RUNNING;
                }

                if (msSinceTourneyStart.TotalMilliseconds < 0)
                {
                    //we're announcing
                    return TournamentRunningMode.ANNOUNCING;
                }

                // Reached when now is at or past Display and not before start.
                return TournamentRunningMode.FINISHED;
            }
        }

        protected long Announce { set { _announce = value;  } }
        public long Delay { get; protected set; }
        public long Display { get; protected set; }
        protected long RoundEnd { set { _roundEnd = value; } }
        public long RoundStart { get; protected set; }
        protected long? NextRoundStart { set { _nextRoundStart = value; } }
        
        /// <summary>
        /// Milliseconds until the next boundary for the current mode: RoundStart while announcing,
        /// Display while running, Delay once finished. The value is negative when that boundary
        /// already lies in the past.
        /// </summary>
        public long TimeRemaining
        {
            get
            {
                TournamentRunningMode mode = RunningMode;
                long timeRemaining = 0;

                switch (mode)
                {
                    case TournamentRunningMode.ANNOUNCING:
                        timeRemaining = GetMilliSecondsUntil(RoundStart);
                        break;
                    case TournamentRunningMode.RUNNING:
                    // Any other mode value falls through to the running case.
                    default:
                        timeRemaining = GetMilliSecondsUntil(Display);
                        break;
                    case TournamentRunningMode.FINISHED:
                        timeRemaining = GetMilliSecondsUntil(Delay);
                        break;
                }

                return timeRemaining;
            }
        }

        /// <summary>
        /// Positive when the timestamp lies ahead of now, negative once it has passed.
        /// </summary>
        private long GetMilliSecondsUntil(long timestamp)
        {
            CustomDateTime serverTime = KotrContext.Instance.DateTimeFactory.UtcNow;   //already local
            CustomDateTime built = ConvertLocalTimestamp(timestamp);
            CustomTimeSpan timeDif = built - serverTime;
            return timeDif.TotalMilliseconds;
        }

        public static TournamentTime FromJson(JsonNode json)
        {
            // The JSON keys end and start fill RoundEnd and RoundStart; a JSON null next_start
            // becomes a null NextRoundStart.
            return new TournamentTime(json["announce"].l, json["delay"].l, json["display"].l, json["end"].l,
                                      json["start"].l, ((json["next_start"].type == JsonNode.Type.NULL) ? (long?)null : json["next_start"].l));
        }
    }

    public class TournamentSegments
    {
        public TournamentSegments(List<TournamentSegment> segments)
        {
            Segments = segments; 
        }

        public List<TournamentSegment> Segments { get; protected set; }

        /// <summary>
        /// Reads the node as an array and builds one segment per element, keeping their order.
        /// </summary>
        public static TournamentSegments FromJson(JsonNode json)
        {
            ArrayList jsonList = json.list;
            var tournamentSegments = new List<TournamentSegment>(jsonList.Count);

            for (int i = 0; i < jsonList.Count; i++)
            {
                JsonNode jsonSegment = (JsonNode) jsonList[i];
                tournamentSegments.Add(TournamentSegment.FromJson(jsonSegment));
            }

            return new TournamentSegments(tournamentSegments);
        }
    }



    /// <summary>
    /// One reward band of a tournament; StartValue and EndValue are nullable and how they are
    /// filled depends on Type.
    /// </summary>
    public class TournamentSegment
    {
        public TournamentSegment(TournamentSegmentType type, string name, List<Reward> rewards, int? startValue, int? endvalue)
        {
            Type = type;
            Name = name;
            Rewards = rewards;
            StartValue = startValue;
            EndValue = endvalue;
        }

        public static TournamentSegment FromJson(JsonNode json)
        {
            // The integer type code is cast directly to the enum with no range check.
            TournamentSegmentType type = (TournamentSegmentType) json["type"].i;
            string name = json["name"].str;
            ArrayList rewardsJson = json["rewards"].list;

            var rewards = new List<Reward>(rewardsJson.Count);

            if (rewardsJson.Count > 0)
            {
                foreach (JsonNode rewardObj in rewardsJson)
                {
                    // Null reward entries are skipped, so Rewards can be shorter than the JSON
                    // array.
                    if (rewardObj.type == JsonNode.Type.NULL)
                    {
                        continue;
                    }
                    rewards.Add(Reward.FromJson(rewardObj));
                }
            }

            int? startValue = null, endvalue = null;

            // A SINGLE segment carries one value as a string in values, parsed with int.Parse,
            // which throws FormatException on non-numeric text; if values is an array instead,
            // both values stay null.
            if (type == TournamentSegmentType.SINGLE)
            {
                if (json["values"].type != JsonNode.Type.ARRAY)
                {
                    startValue = int.Parse(json["values"].str);
                }
            }
            else
            {
                // Other types read a two-element array as start and end; e.g. [10, null] gives
                // StartValue 10 and EndValue null.
                JsonNode start = json["values"][0];
                JsonNode end = json["values"][1];
                //they can both be null
                startValue = (start.type == JsonNode.Type.NULL) ? (int?) null : start.i;
                endvalue = (end.type == JsonNode.Type.NULL) ? (int?) null : end.i;
            }

            return new TournamentSegment(type, name, rewards, startValue, endvalue);
        }

        public TournamentSegmentType Type { get; protected set; }
        public string Name { get; protected set; }
        public List<Reward> Rewards { get; protected set; }
        public int? StartValue { get; protected set; }
        public int? EndValue { get; protected set; }
    }
}
