/*
 * Replaces all pending server syncs with a single sync scheduled one second from now, which
 * carries the event's Force flag.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.View;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Controller
{
	public class SyncCommand : global::Belvevik.RoboPuppy.Command
	{
		
		public SyncCommand (){
		}
		
		public override void Execute(global::Belvevik.RoboPuppy.Event evt)
		{
			CustomDateTime when = KotrContext.Instance.DateTimeFactory.UtcNow + CustomTimeSpan.FromSeconds (1);
			SyncEvent syncEvent = (SyncEvent)evt;
            // Clearing first means repeated sync events leave one scheduled sync instead of a
            // growing queue.
            KotrContext.Instance.ServerSync.ClearSyncs();
            KotrContext.Instance.ServerSync.AddSyncRequest(new ScheduledSync(when, syncEvent.Force));				
		}
			
	}
}
