/*
 * On each PeriodicUpdate, fills the army status panel for the commander it has selected, choosing
 * one panel view from the commander's healing flag and then its state. A healing speed-up response
 * marks the speed-up done and refreshes at once.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.View.Shared.Mediators
{
	/// <summary>
	/// Feeds the army status panel the selected commander's task: travelling, defending,
	/// gathering, healing or returning, else just the state.
	/// </summary>
	public class ArmyStatusMediator : BaseMediator
	{
		private ArmyStatus _ui;

		public ArmyStatusMediator(ArmyStatus ui)
		{
			_ui = ui;
		}

		public override void RegisterEvents()
		{
			base.RegisterEvents();
			AddContextHandler("speedup_healing_response", OnSpeedupResponse);
		}

		private void OnSpeedupResponse(Event evt)
		{
			_ui.SpeedupComplete();
			// Refreshes now instead of waiting for the next periodic call, so the panel leaves the
			// healing view straight away.
			PeriodicUpdate();
		}

		public override void PeriodicUpdate()
		{
			// A selected id of zero or less means no commander, so the panel is left unchanged.
			if (_ui.SelectedCommanderId <= 0)
			{
				return;
			}

			CommanderData data = CommanderService.GetCommander(_ui.SelectedCommanderId);
			Commander commander = data.Commander;
			// Healing is checked before any state, so a healing commander only shows healing
			// progress, time left and speed-up cost.
			if (commander.IsHealing)
			{
				_ui.SetHealingData(commander.HealingCompletion, commander.HealingTimeLeft, data.HealSpeedUpCost);
				return;
			}

			// Without a pending battle or resource tile, these fall back to an empty string and
			// the enum's default value.
			string battleType = data.PendingBattle != null ? data.PendingBattle.BattleType : string.Empty;
			ResourceTypes tileType = data.ResourceTile != null ? data.ResourceTile.Type : default(ResourceTypes);
			switch (commander.State)
			{
				// Travelling and attacking share one view; the defender id is null when there is
				// no pending battle.
				case CommanderState.TRAVELLING:
				case CommanderState.ATTACKING:
					_ui.SetTravellingData(commander.DeploymentData.TargetName, null, commander.JourneyCompletion, commander.JourneyTimeLeft,
						data.PendingBattle != null ? data.PendingBattle.DefenderUserId : null, battleType, tileType);
					break;
				case CommanderState.DEFENDING:
					_ui.SetDefendingData(data.DefendingDistrict);
					break;
				case CommanderState.GATHERING:
					_ui.SetGatheringData(data.ResourcesCollected, data.CommanderStats.Carry, tileType, data.CarryCapacityProgress);
					break;
				case CommanderState.RETURNING:
					_ui.SetReturningData(commander.DeploymentData.TargetName, null, commander.JourneyCompletion, commander.JourneyTimeLeft,
						CommanderService.GetCommanderSpeedupTravelTimeCost(commander.Id), battleType, tileType);
					break;
				default:
					// Any other state shows only its name.
					_ui.SetState(commander.State);
					break;
			}
		}
	}
}
