/*
 * Turns attack requests from the send-attack screen into CreateBattleEvent dispatches. After a
 * "CREATE_BATTLE_RESPONSE" event it dispatches a SyncEvent if the settlement is still shielded.
 * The screen's OnAttack handler is attached in the constructor and detached in OnDestroy.
 */
namespace Belvevik.Kotr.View.WorldMap.Mediators
{
	using Belvevik.Kotr.Context.Events;
	using Belvevik.Kotr.Model.WorldMap;
	using Belvevik.Kotr.View.Mediators;
	using Belvevik.RoboPuppy;
	using System.Collections.Generic;
    using Belvevik.Kotr.Api;

	public class SendAttackScreenMediator : BaseMediator 
	{
		private SendAttackScreen _ui;

		public SendAttackScreenMediator(SendAttackScreen ui)
			: base()
		{
			_ui = ui;
			// Removing the handler before adding it keeps it attached only once, even if it was
			// already subscribed.
			_ui.OnAttack -= AttackDistricts;
			_ui.OnAttack += AttackDistricts;
			RefreshTargetPlayerLevel();
			RegisterEvents();
		}

		public override void RegisterEvents()
		{
			base.RegisterEvents();
			AddContextHandler("CREATE_BATTLE_RESPONSE", HandleCreateBattleResponse);
		}

		private void AttackDistricts(string targetKingdomId, List<string> targets, int withCommanderId, TravelPath path)
		{
			Dispatch(new CreateBattleEvent(targetKingdomId, withCommanderId, targets, path));
		}

		private void HandleCreateBattleResponse(Event evt)
		{
			if (SettlementService != null && SettlementService.Shielded())
			{
				Dispatch(new SyncEvent());
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			_ui.OnAttack -= AttackDistricts;
		}

		public void ManualRefresh()
		{
			RefreshTargetPlayerLevel();
		}

		private void RefreshTargetPlayerLevel()
		{
		}
	}
}
