/*
 * Static buff request with no data beyond its event id.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events
{
	public class StaticBuffSyncEvent : Event
	{
		public StaticBuffSyncEvent() : base("STATIC_BUFF") {}
	}
}
