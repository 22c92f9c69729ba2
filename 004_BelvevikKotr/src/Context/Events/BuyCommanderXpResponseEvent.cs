/*
 * Reply to an experience purchase, carrying only the error flag.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class BuyCommanderXpResponseEvent : ResponseEvent
	{
		public BuyCommanderXpResponseEvent(bool hasErrors) : base("buy_xp_r", hasErrors)
		{
		}
	}
}
