/*
 * Reply to disbanding units, carrying only the error flag.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class DisbandMilitaryResponseEvent : ResponseEvent
	{
		public DisbandMilitaryResponseEvent(bool hasErrors) : base("DISBAND_MILITARY_UNITS_RESPONSE", hasErrors)
		{
		}
	}
}
