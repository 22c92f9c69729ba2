/*
 * Requests disbanding a count of units of one unit type, identified by unit id.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.RoboPuppy;

	public class DisbandMilitaryEvent : Event
	{
		public int Count
		{
			get;
			private set;
		}

		public int UnitId
		{
			get;
			private set;
		}

		public DisbandMilitaryEvent(int unitId, int count) : base("DISBAND_MILITARY_UNITS")
		{
			this.UnitId = unitId;
			this.Count = count;
		}
	}
}
