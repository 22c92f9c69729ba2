/*
 * Holds scouting settings parsed from JSON. Only DetectionChance and BaseScoutCost can be read
 * from outside; the other four values go through write-only protected properties into private
 * fields.
 */
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
	public class ScoutConfig
	{
		private float tilesPerSecond;
		private float speedupCostPerSecond;
		private float reportHistory;
		private float scoutChance;

		/// <summary>
		/// The parameters share the property names, so inside the constructor a bare name means the
		/// parameter and "this." reaches the property. Dropping "this." would assign each parameter
		/// to itself.
		/// </summary>
		public ScoutConfig (float ScoutTilesPerSecond, float ScoutSpeedupCostPerSecond, float ReportHistory, float ScoutChance, float DetectionChance, int baseScoutCost)
        {
			this.ScoutTilesPerSecond        = ScoutTilesPerSecond;
			this.ScoutSpeedupCostPerSecond     = ScoutSpeedupCostPerSecond;
			this.ReportHistory       = ReportHistory;
			this.ScoutChance         = ScoutChance;
			this.DetectionChance     = DetectionChance;
			this.BaseScoutCost       = baseScoutCost;
		}

		protected float ScoutTilesPerSecond
		{
			set { this.tilesPerSecond = value; }
		}

		protected float ScoutSpeedupCostPerSecond
		{
			set { this.speedupCostPerSecond = value; }
		}

		protected float ReportHistory
		{
			set { this.reportHistory = value; }
		}

		protected float ScoutChance
		{
			set { this.scoutChance = value; }
		}
		
		public float DetectionChance { get; protected set; }

		public int BaseScoutCost { get; protected set; }

		/// <summary>
		/// Five of the values are floats and the base cost is an int; each one is read by its key,
		/// and none is optional.
		/// </summary>
		public static ScoutConfig FromJson(JsonNode json)
		{
			float scoutTilesPerSecond = json["scout_tiles_per_second"].f;
			float scoutSpeedupCostPerSecond = json["scout_speedup_cost_per_second"].f;
			float reportHistory = json["report_history"].f;
			float scoutChance = json["scout_chance"].f;
			float detectionChance = json["detection_chance"].f;

			int baseScoutCost = json["base_scout_cost"].i;

			return new ScoutConfig(scoutTilesPerSecond, scoutSpeedupCostPerSecond, reportHistory, scoutChance, detectionChance, baseScoutCost);
		}
	}
}
