/*
 * Reply to a resource purchase, carrying only the error flag.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Context.Events;

	public class BuyResourcesResponseEvent : ResponseEvent
	{
		public BuyResourcesResponseEvent(bool hasErrors) : base("BUY_RES_R", hasErrors)
		{
		}
	}
}
