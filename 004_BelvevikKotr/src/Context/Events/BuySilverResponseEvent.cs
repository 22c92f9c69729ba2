/*
 * Reply to a silver conversion, built with or without an explicit error flag.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class BuySilverResponseEvent : ResponseEvent
	{
		public BuySilverResponseEvent() : base("BUY_SILVER_RESPONSE")
		{
		}

		public BuySilverResponseEvent(bool hasErrors) : base("BUY_SILVER_RESPONSE", hasErrors)
		{
		}
	}
}
