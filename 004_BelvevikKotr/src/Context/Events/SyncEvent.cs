/*
 * Sync request whose Force flag stays false unless the bool constructor is given true.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events
{
	public class SyncEvent : Event
	{
		public SyncEvent() : this(false) {}
		
		public SyncEvent(bool force) : base("SYNC") {
			Force = force;
		}
		
		public bool Force { get; private set; }
	}
}
