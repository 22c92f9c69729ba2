/*
 * Builds a map of leaderboard entries from the JSON "leaderboard" array; each element is parsed by
 * LeaderboardEntry.FromJson and keyed by its "name" field.
 */
using System.Collections.Generic;
namespace Belvevik.Kotr.Model.Platform
{
    public class Leaderboard
    {
        public Leaderboard(Dictionary<string,LeaderboardEntry> leaderboardEntries)
        {
            LeaderboardEntries = leaderboardEntries;
        }

        public Dictionary<string,LeaderboardEntry> LeaderboardEntries { get; protected set; }

        public static Leaderboard FromJson(JsonNode json)
        {
            int STARTING_CAPACITY = json.GetField("leaderboard").list.Count;
            // Capacity is preset to the array length. A repeated name makes Dictionary.Add throw
            // an ArgumentException, so names must be unique.
            Dictionary<string, LeaderboardEntry> dict = new Dictionary<string, LeaderboardEntry>(STARTING_CAPACITY);
            foreach(JsonNode leaderboardEntryJson in json.GetField("leaderboard").list)
            {
                LeaderboardEntry entry = LeaderboardEntry.FromJson(leaderboardEntryJson);                
                dict.Add(leaderboardEntryJson["name"].str, entry);
            }

            return new Leaderboard(dict);
        }
    }    
}
