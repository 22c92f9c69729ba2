/*
 * Holds a list of parsed battle results plus a report total. FromJson returns null when the
 * battle_results field is missing. Otherwise it parses each non-null entry with
 * BattleResult.FromJson, in array order, and sets the total to 0.
 */
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	public class BattleResults
    {
        int _totalReportsAvailable;

        /// <summary>
        /// The parameterless constructor starts with an empty list rather than null.
        /// </summary>
        public BattleResults()
	    {
	        Results = new List<Model.Battles.BattleResult>();
	    }

        public BattleResults( List<Model.Battles.BattleResult> reports, int totalReportsAvailable )
        {
            Results = reports;
            TotalReportsAvailable = totalReportsAvailable;
        }

        /// <summary>
        /// Shared static limit of 30; it is not readonly, so any code can change it for every
        /// reader.
        /// </summary>
        public static int MAX_CACHE_SIZE = 30;

        public List<Model.Battles.BattleResult> Results { get; protected set; }

        protected int TotalReportsAvailable
        {
            set { _totalReportsAvailable = value; }
        }

        public static BattleResults FromJson(JsonNode json)
        {
            List<Model.Battles.BattleResult> reportResults = new List<Model.Battles.BattleResult>();
            if (json.HasField("battle_results"))
            {
                var jReports = json["battle_results"];
                foreach (JsonNode jResult in jReports.list)
                {
                    if (jResult.type == JsonNode.Type.NULL) continue;

                    Model.Battles.BattleResult result = Model.Battles.BattleResult.FromJson(jResult);
                    reportResults.Add(result);
                }
                return new BattleResults(reportResults, 0);
            }

            return null;
        }
	}
}
