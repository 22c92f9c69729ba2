/*
 * Static buff response, built with or without an explicit error flag.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class StaticBuffResponseEvent : ResponseEvent
	{
		public StaticBuffResponseEvent() : base("STATIC_BUFF_RESPONSE") {}
		public StaticBuffResponseEvent(bool hasErrors) : base("STATIC_BUFF_RESPONSE", hasErrors) {}
	}
}
