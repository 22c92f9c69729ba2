/*
 * Feeds the status display with incoming attacks, shield state and tournament data. The
 * constructor registers context handlers for attack and battle-complete notifications, plus a
 * tournament response callback when a leaderboards service exists. OnDestroy removes that callback
 * before calling the base teardown. PeriodicUpdate refreshes the attack list and shield time.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;


namespace Belvevik.Kotr.View.Shared.Mediators
{
	public class StatusDisplayHolderMediator : BaseMediator
	{
		private StatusDisplayHolder _ui;

		public StatusDisplayHolderMediator(StatusDisplayHolder ui)
		{
			_ui = ui;
			RegisterEvents();
		}

		public override void RegisterEvents ()
		{
			base.RegisterEvents ();
			AddContextHandler("incoming_attack", IncomingAttackNotification);
			AddContextHandler("battle_complete", OnBattleCompleteNotification);
			if (LeaderboardsService != null) {
				LeaderboardsService.AddTournamentResponseHandler (OnGetTournamentsUpdate);
			}
		}
	
		public override void OnDestroy ()
		{
			if (LeaderboardsService != null) {
				LeaderboardsService.RemoveTournamentResponseHandler (OnGetTournamentsUpdate);
			}
			base.OnDestroy();
		}

		public override void PeriodicUpdate()
		{
			base.PeriodicUpdate();
			_ui.UpdateIncomingBattles(BattleService.GetDetectedIncomingAttacks());
			UpdateShieldTime();
		}

		private void IncomingAttackNotification(Event evt)
		{
			// The event must be a NotificationEvent whose attributes contain "battle_id".
			string battleId = (evt as Context.Events.NotificationEvent).Notification.Attributes["battle_id"];
			IBattle battle = BattleService.GetBattleById(battleId);
			// Battles the service cannot resolve are skipped, and no UI call is made for them.
			if(battle != null)
			{
				_ui.NewIncomingAttack(battle);
			}
		}

		private void OnBattleCompleteNotification(Event evt)
		{
			// Re-reads the whole detected-attack list instead of removing one entry.
			_ui.UpdateIncomingBattles(BattleService.GetDetectedIncomingAttacks());
		}

		public void ManualRefresh()
		{
			UpdateShieldTime();
		}

		private void UpdateShieldTime()
		{
			// Does nothing without a settlement service, which leaves the shield display as it
			// was.
			if (SettlementService != null)
			{
				if (SettlementService.Shielded())
				{
					_ui.ShowShieldTime(true);
					_ui.UpdateShieldTime(SettlementService.ShieldTimeLeft());
				}
				else
				{
					_ui.ShowShieldTime(false);
				}
			}
		}

		private void OnGetTournamentsUpdate(Tournaments tournaments, bool error)
		{
			_ui.OnTournamentsUpdate (tournaments);
		}

		/// <summary>
		/// The result arrives later through OnGetTournamentsUpdate, not as a return value.
		/// </summary>
		public void RefreshTournamentData()
		{
			if (LeaderboardsService != null) {
				LeaderboardsService.GetTournaments();
			}
		}
	}
}
