using System.Collections.Generic;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model.Scouting
{
	/// <summary>
	/// Contains a scout report and other relevant info. Any external pieces of
	///  data that will be necessary to display a scout report should be contained
	///  here, which is why some members aren't in ScoutReport
	/// </summary>
	public class ScoutReportData
	{
		/// <summary>
		/// Declared but not used in the code shown.
		/// </summary>
		private static Dictionary<string, int> _districtOrder;

		private ScoutReport _report;

		private string _sigil;

		public string TargetName { get; private set; }

		public string TargetId { get { return _report.TargetId; } }

		public CustomDateTime ScoutTime { get { return _report.ScoutTime; } }

		public bool Spotted { get { return _report.Spotted; } }

		public int PlayerLevel { get { return _report.TargetLevel; } }
		
		private string Sigil {
			set { this._sigil = value; }
		}

		/// <summary>
		/// Name and sigil start empty and are filled when the kingdom info callback arrives, so
		/// they can be read empty before then.
		/// </summary>
		public ScoutReportData(IInfoService<KingdomInfo.KingdomInfo> kiService, ScoutReport report)
		{
			this._report = report;

			Sigil = "";

			TargetName = "";

			kiService.Request(report.TargetId, KingdomInfoCallback, false);
		}

		/// <summary>
		/// Maps district ids to report keys; an unknown id returns null, and a known id absent from
		/// the report throws.
		/// </summary>
		public ScoutedDistrict GetDistrictScoutInfo(string districtId)
		{
			switch(districtId)
			{
				case "KEEP":
					return _report.Districts["keep"];
				
				case "FOOD_PRODUCTION":
					return _report.Districts["food"];
				
				case "TIMBER_PRODUCTION":
					return _report.Districts["timber"];
				
				case "ORE_PRODUCTION":
					return _report.Districts["ore"];
				
				case "STONE_PRODUCTION":
					return _report.Districts["stone"];
				
				default:
					return null;
				
			}
		}
		
		/// <summary>
		/// Runs after the asynchronous request; it replaces the initial empty values.
		/// </summary>
		void KingdomInfoCallback(string userId, KingdomInfo.KingdomInfo info)
		{
			TargetName = info.Name;
			Sigil      = info.Sigil;
		}
	}
}
