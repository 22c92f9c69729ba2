/*
 * A wall repair request names only the district. Its response carries nothing beyond the base
 * event id and the error flag.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events
{
	public class RepairWallEvent : Event
	{
		public RepairWallEvent(string districtId) : base("REPAIR_WALL")
		{
			DistrictId = districtId;
		}
		public string DistrictId { get; protected set; }
	}
	
	public class RepairWallResponseEvent : ResponseEvent
	{
		public RepairWallResponseEvent(bool hasErrors) : base("REPAIR_WALL_RESPONSE", hasErrors){}
	}
}
