/*
 * Connects a defenses screen to the defense, military, commander and battle services. Assign and
 * remove requests go to the defense service and set WaitingForResponse. The service's
 * defenses-update callback clears that flag and pushes defending commanders and wall stats to
 * DefensesPlayerScreen. Each periodic update drops incoming attacks whose travel time has run out,
 * then requests details for every detected incoming attack, keeping one entry per target id.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Utility;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;

public class DefensesPlayerScreenMediator : BaseMediator
{
    public bool WaitingForResponse;
    public int IncomingAttacksAmount;

	private DefensesPlayerScreen _ui;
	public DefensesPlayerScreenMediator(DefensesPlayerScreen ui)
	{
		_ui = ui;
		RegisterEvents();
		WaitingForResponse = false;
	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();
		DefenseService.AddDefensesUpdateCallback(RefreshDistictAssignments);
	}

	/// <summary>
	/// Unregisters the update callback before base teardown so the service no longer calls into a
	/// destroyed screen.
	/// </summary>
	public override void OnDestroy()
	{
		if (DefenseService != null)
		{
			DefenseService.RemoveDefensesUpdateCallback(RefreshDistictAssignments);
		}
		base.OnDestroy();
	}

	private Dictionary<string, CommanderMapData> _incomingAttackData = new Dictionary<string, CommanderMapData>();

	public Dictionary<string, CommanderMapData> GetIncomingAttackData()
	{
		return _incomingAttackData;
	}

	public void RefreshDistictAssignments()
	{
        WaitingForResponse = false;
		_ui.UpdateDefendingCommanders(DefenseService.GetDefendingCommanders());
        _ui.UpdateWallLevels(MilitaryService.GetWalls(), DefenseService.GetDistrictsDefenceStats());
	}

	public void AssignCommander(int commanderId, string districtId)
	{
		WaitingForResponse = true;
		DefenseService.AssignCommander(commanderId, districtId);
	}

	/// <summary>
	/// Sends a removal only for a commander currently among the defending commanders. Otherwise
	/// WaitingForResponse stays unchanged.
	/// </summary>
	public void RemoveCommander(int commanderId)
	{
		bool isInArmy = false;
		foreach (var keepCommander in DefenseService.GetDefendingCommanders().Values)
		{
			if (keepCommander.Id == commanderId)
			{
				isInArmy = true;
				break;
			}
		}
		if (isInArmy)
		{
			WaitingForResponse = true;
			DefenseService.RemoveCommander(commanderId);
		}
	}

	public override void PeriodicUpdate()
	{
		ProcessIncomingAttackData();
	}

	/// <summary>
	/// Per PvP target, an existing entry is replaced only by a commander aimed at this player that
	/// is still travelling and arrives sooner. For example, an entry with 300 left is replaced by a
	/// new one with 120 left. Unknown targets are added when the commander targets this player.
	/// </summary>
	private void RequestCommanderInfo(string originUserId, int originCommanderId)
	{
		CommanderService.GetCommanderInfo(originUserId, originCommanderId, new CallbackContainer<CommanderMapData>((item) =>
		{
			bool receivedNewData = false;
			foreach (string targetId in item.Commander.PvPTargets)
			{
				if (_incomingAttackData.ContainsKey(targetId))
				{
					if (_incomingAttackData[targetId].Commander.TravelTimeRemaining > item.Commander.TravelTimeRemaining
					    && item.Commander.TravelTimeRemaining > 0
					    && item.Commander.TargetId == SettlementService.GetUserId())
					{
						_incomingAttackData[targetId] = item;
                        receivedNewData = true;
					}
				}
				else
				{
					if (item.Commander.TargetId == SettlementService.GetUserId())
					{
						_incomingAttackData.Add(targetId, item);
                        receivedNewData = true;
					}
				}
			}
            if (receivedNewData)
            {
                _ui.NotifyIncomingAttackDataChanged();
            }
		},
		() =>
		{
			_ui.OnError();
		}));
	}

	private void ProcessIncomingAttackData()
	{
		List<string> itemsToRemove = new List<string>();
		foreach (string key in _incomingAttackData.Keys)
		{
			if (_incomingAttackData[key].Commander.TravelTimeRemaining <= 0)
			{
				itemsToRemove.Add(key);
			}
		}
		foreach (string item in itemsToRemove)
		{
			_incomingAttackData.Remove(item);
		}
		if (itemsToRemove.Count > 0)
		{
			_ui.NotifyIncomingAttackDataChanged();
		}

		// Counts the detected attacks on this tick, not the dictionary entries, because the info
		// requests fill the dictionary only when their callbacks run.
		IncomingAttacksAmount = 0;
		foreach (IBattle battle in BattleService.GetDetectedIncomingAttacks())
		{
			string originUserId = battle.GetAttackerUserId();
			int originCommanderId = battle.GetAttackerCommanderId();

			RequestCommanderInfo(originUserId, originCommanderId);
			IncomingAttacksAmount++;
		}
	}
}
