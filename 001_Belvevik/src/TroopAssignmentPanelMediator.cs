/*
 * Keeps the troop assignment panel's counts current. CalculateNewTroopNumbers sums, per unit id,
 * the troops in the slots of every unlocked commander and hands these with the reserve pool to the
 * panel. That recalculation runs at construction, on recruit and disband responses, and whenever
 * the commander service reports a change. The commander listener registered here is removed in
 * OnDestroy.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.View.Mediators;

public class TroopAssignmentPanelMediator : BaseMediator
{
	private TroopAssignmentPanel _ui;

	public TroopAssignmentPanelMediator(TroopAssignmentPanel ui)
	{
		_ui = ui;
		RegisterEvents();
		CalculateNewTroopNumbers();
	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();
		AddContextHandler("s_t_rec", HandleSpawnMilitary);
		AddContextHandler("DISBAND_MILITARY_UNITS_RESPONSE", DisbandResponseReceived);
		CommanderService.RegisterCommanderListener(CommanderChangedListener);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		CommanderService.UnRegisterCommanderListener(CommanderChangedListener);
	}

	private void DisbandResponseReceived(Event evt)
	{
		// The event must be a DisbandMilitaryResponseEvent, or the cast throws.
		DisbandMilitaryResponseEvent responseEvent = (DisbandMilitaryResponseEvent) evt;
		if (responseEvent.Error)
		{
			// On error the panel is told first, and the counts are recalculated either way so they
			// match the server state.
			_ui.DispandFailed();
			CalculateNewTroopNumbers();
		}
		else
		{
			CalculateNewTroopNumbers();
		}
	}

	private void HandleSpawnMilitary(Event evt)
	{
		ResponseEvent responseEvent = (ResponseEvent) evt;
		if (responseEvent.Error)
		{
			_ui.SpawnUnitsFailed();
			CalculateNewTroopNumbers();
		}
		else
		{
			CalculateNewTroopNumbers();
		}
	}

	private void CommanderChangedListener(CommanderData commander)
	{
		CalculateNewTroopNumbers();
	}

	private void CalculateNewTroopNumbers()
	{
		List<UnitInfo> troopPool = MilitaryService.GetTroopPool(false);
		int maxBatSize = 1000;
		//Calculate unit numbers:
		Dictionary<int, int> unitNumberMapping = new Dictionary<int, int>();

		List<CommanderData> allCommanders = CommanderService.GetAllCommanders(CommanderSpec.Platform.ALL);
		foreach (CommanderData commander in allCommanders)
		{
			// Locked commanders are left out of the totals.
			if (commander.IsLocked) continue;
			foreach (IUnitSlot unit in commander.Commander.Army.TroopSlots)
			{
				// Slots with unit id 0 are skipped. Other counts add up, so commanders holding 30
				// and 20 of unit 5 give {5: 50}.
				if (unit.UnitId == 0) continue;
				if (unitNumberMapping.ContainsKey(unit.UnitId))
				{
					unitNumberMapping[unit.UnitId] += unit.Count;
				}
				else
				{
					unitNumberMapping.Add(unit.UnitId, unit.Count);
				}
			}
		}

		_ui.UpdateTroopNumbers(troopPool, unitNumberMapping, maxBatSize);
	}
}
