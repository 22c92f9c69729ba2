/*
 * Reply to a notification acknowledgement, carrying only the error flag under its own type string.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Context;
	using Belvevik.Kotr.Context.Events;

	public class AcknowledgeNofiticationResponseEvent : ResponseEvent
	{
		public AcknowledgeNofiticationResponseEvent(bool hasErrors) : base("ACKNOWLEDGE_NOTIFICATION_RESPONSE", hasErrors)
		{
		}
	}
}
