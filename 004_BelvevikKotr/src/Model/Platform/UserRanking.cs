/*
 * Parses a leaderboard response into lists of ranking rows keyed by each board's name and records
 * whether it ranks players or alliances. The four typed properties look up a board by the
 * lowercased LeaderboardType member name, so they only work when the response names its boards
 * that way.
 */
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Model.Platform
{

    public class UserRanking
    {
        public UserRanking(Dictionary<string, List<RankingRow>> rankings, LeaderboardRequestType rtype)
        {
            Rankings = rankings;
            RequestType = rtype;
        }

        public Dictionary<string, List<RankingRow>> Rankings { get; protected set; }
        public LeaderboardRequestType RequestType { get; protected set; }


        public List<RankingRow> BattleRating
        {
            // BATTLE_RATING becomes the key battle_rating; a board absent from the response makes
            // the lookup throw KeyNotFoundException.
            get { return Rankings[LeaderboardType.BATTLE_RATING.ToString().ToLower()];  }
        }
        public List<RankingRow> Military
        {
            get { return Rankings[LeaderboardType.MILITARY.ToString().ToLower()]; }
        }
        public List<RankingRow> Economy
        {
            get { return Rankings[LeaderboardType.ECONOMY.ToString().ToLower()]; }
        }
        public List<RankingRow> Kills
        {
            get { return Rankings[LeaderboardType.KILLS.ToString().ToLower()]; }
        }


        public static UserRanking FromJson(JsonNode json)
        {
            string type = json.GetField("type").str;
            LeaderboardRequestType rType = LeaderboardRequestType.PLAYER;

            // Any type other than exactly "player", including a missing or null string, is treated
            // as ALLIANCE.
            if(!"player".Equals(type))
            {
                rType = LeaderboardRequestType.ALLIANCE;
            }

            var rankings = new Dictionary<string, List<RankingRow>>();
            ArrayList rows = json.GetField("ranking").list;

            foreach(JsonNode row in rows)
            {
                var rowList = new List<RankingRow>();
                ArrayList entries = row.GetField("entries").list;
                foreach(JsonNode thisRow in entries)
                {
                    rowList.Add(RankingRow.FromJson(thisRow));
                }
                // Two boards with the same name make Dictionary.Add throw.
                rankings.Add(row["name"].str, rowList);
            }
            return new UserRanking(rankings, rType);
        }
    }
}
