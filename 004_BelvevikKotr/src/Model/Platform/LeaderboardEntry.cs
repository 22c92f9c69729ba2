/*
 * Parses one leaderboard: its cooldown flag, remaining time and ranking rows. The rows are kept
 * both as a list in JSON order and in a dictionary keyed by row id, and both collections share the
 * same RankingRow objects.
 */
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Platform
{
    public class LeaderboardEntry
    {
        public LeaderboardEntry(string name, bool cooldown, long remaining, List<RankingRow> rankingsList, Dictionary<string,RankingRow> rankingDict)
        {
            this.Cooldown = cooldown;
            this.TimeRemaining = remaining;
            this.Rankings = rankingsList;
            this.RankingDict = rankingDict;
        }
       
        public bool Cooldown { get; protected set; }
        public long TimeRemaining { get; protected set; }
        public Dictionary<string, RankingRow> RankingDict { get; protected set; }
        public List<RankingRow> Rankings { get; protected set; }
        private string name;

        public static LeaderboardEntry FromJson(JsonNode json)
        {
            string name = json.GetField("name").str;
            int cooldownInt = json.GetField("cooldown").i;
            long remaining = json.GetField("remaining").l;
            int STARTING_CAPACITY = json.GetField("entries").list.Count;
            Dictionary<string, RankingRow> dict = new Dictionary<string,RankingRow>(STARTING_CAPACITY);
            List<RankingRow> rankings = new List<RankingRow>(STARTING_CAPACITY);
            foreach(JsonNode entryJson in json.GetField("entries").list)
            {
                // Parsing stops at the first null element, so rows after it are left out of both
                // collections.
                if(entryJson.type == JsonNode.Type.NULL)
                {
                    break;
                }
                RankingRow row = RankingRow.FromJson(entryJson);
                rankings.Add(row);
                // A duplicate id makes Dictionary.Add throw.
                dict.Add(entryJson["id"].str, row);
            }

            // Any cooldown value of 1 or more counts as active; 0 or a negative number gives
            // false.
            return new LeaderboardEntry(name, cooldownInt >= 1 ? true : false, remaining, rankings, dict);
        }
    }    
}
