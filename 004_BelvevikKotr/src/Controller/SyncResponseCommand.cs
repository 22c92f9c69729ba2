/*
 * Applies a successful sync reply and schedules the follow-up syncs. Execute updates the kingdom
 * and the server time. ScheduleSyncs then asks the battle and commander services for attacks and
 * for commanders in the RETURNING state, and adds a sync request for each one. An error reply
 * changes nothing and schedules nothing.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using System.Collections.Generic;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Controller
{
	public class SyncResponseCommand : global::Belvevik.RoboPuppy.Command
	{

		public SyncResponseCommand ()
		{
		}
		
		public override void Execute(global::Belvevik.RoboPuppy.Event evt)
		{
			SyncResponseEvent syncResp = (SyncResponseEvent)evt;
			if (syncResp.Error) {
				return;
			}
			Context.KotrContext.Instance.Model.UpdateKingdom (syncResp.Kingdom);
			Context.KotrContext.Instance.ServerSync.SetServerTime(syncResp.ServerTime);
			
			ScheduleSyncs ();
		}

		/// <summary>
		/// Adds to the syncs already queued and does not clear them.
		/// </summary>
		private void ScheduleSyncs()
		{
			ServiceController<Context.KotrContext.ServiceType> services = Context.KotrContext.Instance.Services;
			IBattleService battleService = (IBattleService)services.GetService(Context.KotrContext.ServiceType.BATTLE_SERVICE);
			ICommanderService commanderService = (ICommanderService)services.GetService(Context.KotrContext.ServiceType.COMMANDER_SERVICE);

			List<IBattle> battles = battleService.GetAllAttacks();
            // Battle syncs fire two seconds after each engagement time, so an attack engaging at
            // 12:00:00 yields a sync at 12:00:02. Returning commanders get a sync at their local
            // arrival time with no offset.
            CustomTimeSpan offset = CustomTimeSpan.FromSeconds(2);
            // Either service may return a null list, and a null list skips that group.
            if (battles != null)
			{
				foreach (var battle in battles)
				{
                    KotrContext.Instance.ServerSync.AddSyncRequest(new ScheduledSync(battle.GetEngagementTime()+offset));
				}
			}
            
		    List<CommanderData> localTroops = commanderService.GetRosteredCommandersByState(CommanderState.RETURNING);
			if (localTroops != null)
			{
				foreach (var troop in localTroops)
				{
                    KotrContext.Instance.ServerSync.AddSyncRequest(new ScheduledSync(troop.Commander.ArriveTimeLocal));
				}
			}
		}
			
	}
}
