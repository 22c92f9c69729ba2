/*
 * Pairs a repair request carrying a district id and an upgrade id with a response that gets both
 * ids plus an error flag.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events
{
	public class RepairDistrictEvent : Event
	{
		public RepairDistrictEvent(string districtId, string upgradeId) : base("REPAIR_DISTRICT")
		{
			DistrictId = districtId;
			UpgradeId = upgradeId;
		}
		
		public string DistrictId { get; protected set; }
		public string UpgradeId { get; protected set; }
	}
	
	public class RepairDistrictResponseEvent : ResponseEvent
	{
		private string _upgradeId;
		private string _districtId;
		
		/// <summary>
		/// These properties have setters only. The constructor stores the ids through them into the
		/// private fields, and nothing in this class reads them back.
		/// </summary>
		public string UpgradeId { set { _upgradeId = value; } }
		public string DistrictId { set { _districtId = value; } }
		
		public RepairDistrictResponseEvent(string districtId, string upgradeId, bool hasErrors) : base("REPAIR_DISTRICT_RESPONSE", hasErrors)
		{
			DistrictId = districtId;
			UpgradeId = upgradeId;
		}
	}
}
