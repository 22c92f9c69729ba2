/*
 * A sell request carries a resource id and a denomination. The response has two constructors: one
 * takes an error flag, and the other leaves that to the ResponseEvent constructor that takes only
 * an id.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events
{
	public class SellSilverEvent : Event
	{
		public SellSilverEvent(string resourceId, int denomination) : base("SELL_SILVER")
		{
			ResourceId = resourceId;
			Denomination=denomination;
		}
		
		public string ResourceId { get; protected set; }
		public int Denomination { get; protected set; }
	}
	
	public class SellSilverResponseEvent : ResponseEvent
	{
		public SellSilverResponseEvent() : base("SELL_SILVER_RESPONSE") {}
		public SellSilverResponseEvent(bool hasErrors) : base("SELL_SILVER_RESPONSE", hasErrors) {}
	}
}
