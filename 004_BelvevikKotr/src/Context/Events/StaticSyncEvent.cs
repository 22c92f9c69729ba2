/*
 * Static sync request carrying nothing but its event id.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events
{
	public class StaticSyncEvent : Event
	{
		public StaticSyncEvent() : base("STATIC_SYNC") {}
	}
}
