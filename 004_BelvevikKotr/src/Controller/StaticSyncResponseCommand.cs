/*
 * Applies a fetched static model to the game model. Events that report an error are ignored, so
 * the existing static model stays in place.
 */
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Controller
{
    public class StaticSyncResponseCommand : global::Belvevik.RoboPuppy.Command
	{

		public StaticSyncResponseCommand ()
		{
		}
		
		public override void Execute(global::Belvevik.RoboPuppy.Event evt)
		{
			StaticSyncResponseEvent syncResp = (StaticSyncResponseEvent)evt;
			if (syncResp.Error) {
				return;
			}
            global::Belvevik.Kotr.Context.KotrContext.Instance.Model.UpdateStaticModel(syncResp.Model);
		}
	}
}
