/*
 * Reply to kingdom creation, carrying only the error flag.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class CreateKingdomResponseEvent : ResponseEvent
	{
		public CreateKingdomResponseEvent(bool hasErrors) : base("CREATE_KINGDOM_RESPONSE", hasErrors)
		{
		}
	}
}
