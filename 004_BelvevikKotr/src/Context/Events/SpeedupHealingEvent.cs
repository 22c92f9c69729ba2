/*
 * A request to speed up a commander's healing at a given cost and currency. The response holds
 * only an error flag.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events
{
	public class SpeedupHealingEvent : Event
	{
		/// <summary>
		/// Currency defaults to SPEEDUP_CURRENCY.GOLD when a caller passes only the commander id
		/// and the cost.
		/// </summary>
		public SpeedupHealingEvent(int commanderId, int cost, SPEEDUP_CURRENCY currency = SPEEDUP_CURRENCY.GOLD) : base("speedup_healing")
		{
			CommanderId = commanderId;
			Currency = currency;
			Cost = cost;
		}
		
		public int CommanderId { get; protected set; }
		public SPEEDUP_CURRENCY Currency { get; protected set; }
		public int Cost { get; protected set; }
	}
	
	public class SpeedupHealingResponseEvent : ResponseEvent {
		public SpeedupHealingResponseEvent(bool hasErrors) : base("speedup_healing_response", hasErrors) {}
	}
}
