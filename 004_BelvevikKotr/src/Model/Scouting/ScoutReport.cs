using System.Collections.Generic;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model.Scouting
{
	/// <summary>
	/// Represents the result from a single scout.
	/// </summary>
	public class ScoutReport
	{
		/// <summary>
		/// The target that was scouted.
		/// </summary>
		public string TargetId { get; protected set; }

		/// <summary>
		/// The target kingdom's level at the time of the scout.
		/// </summary>
		public int TargetLevel { get; protected set; }

		/// <summary>
		/// Resources, wall level, and commander of each district
		/// </summary>
		public Dictionary<string, ScoutedDistrict> Districts { get; protected set; }

		/// <summary>
		/// The time the scout took place. This is the server time. If you want it in local time, use the ScoutTime property instead.
		/// </summary>
		public CustomDateTime ScoutTimeServer { get; protected set; }

		/// <summary>
		/// Returns the time of the scout.
		/// </summary>
		public CustomDateTime ScoutTime
		{
		    // Converts the stored server time on each read.
		    get { return ServerSync.ServerToLocal(ScoutTimeServer); }
		}

		/// <summary>
		/// Whether or not the scout was spotted.
		/// </summary>
		public bool Spotted { get; protected set; }

		public ScoutReport()
		{ }

		public static ScoutReport FromJson(JsonNode json)
		{
			var scoutReport          = new ScoutReport();
			scoutReport.TargetId     = json.GetField("target_id").str;

			var districtsJson = json["districts"];
			var districts = new Dictionary<string, ScoutedDistrict>();
			// Duplicate district keys would make Add throw.
			foreach(string districtKey in districtsJson.keys)
				districts.Add(districtKey, ScoutedDistrict.FromJson(districtsJson.GetField(districtKey)));
			
			scoutReport.Districts = districts;

			scoutReport.ScoutTimeServer = KotrContext.Instance.DateTimeFactory.Parse(json.GetField("scout_time").str);
			
			scoutReport.Spotted         = json["spotted"].b;
			scoutReport.TargetLevel     = json["target_level"].i;

			return scoutReport;
		}
	}
}
