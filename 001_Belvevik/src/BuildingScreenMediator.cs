/*
 * Supplies a building screen with district, settlement and military data by forwarding calls to
 * the base mediator's services, and adds a few derived values. Mod ids are compared
 * case-insensitively against three fixed keys. Wall stats for the level before an upgrade come
 * from the prerequisite upgrade's troop count, and builder slot counts come from the settlement's
 * queue data.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using System;
using System.Collections.Generic;

public class BuildingScreenMediator : BaseMediator
{
	private static readonly string WALL_TC_MOD_ID = "wall_troop_count";

	private static readonly string WORKER_CAP_MOD_ID = "worker_cap";

	private static readonly string WORKER_SLOT_MOD_ID = "worker_slot";

	public bool IsWall(string upgradeId)
	{
		return base.DistrictService.IsWallUpgrade(upgradeId);
	}

	public bool IsWatchtower(string upgradeId)
	{
		return base.DistrictService.IsWatchtowerUpgrade(upgradeId);
	}

	public bool IsTroopCountMod(string modId)
	{
		// Only the incoming id is lowered, so the match depends on the constants staying
		// lower-case; "Wall_Troop_Count" matches.
		return modId.ToLower().Equals(BuildingScreenMediator.WALL_TC_MOD_ID);
	}

	public bool IsWorkerMod(string modId)
	{
		string lowerModId = modId.ToLower();
		return lowerModId.Equals(BuildingScreenMediator.WORKER_CAP_MOD_ID) || lowerModId.Equals(BuildingScreenMediator.WORKER_SLOT_MOD_ID);
	}

	public IUpgradeQuery GetUpgrade(string districtId, string buildingId)
	{
		return base.DistrictService.GetUpgrade(districtId, buildingId);
	}

	public Resources GetCurrentResources()
	{
		return base.SettlementService.GetCurrentResources();
	}

	public Dictionary<string, float> GetUpgradeMods(string districtId, string buildingId)
	{
		return base.DistrictService.GetUpgradeMods(districtId, buildingId);
	}

	public List<string> GetUpgradeAbilities(string districtId, string buildingId)
	{
		return base.DistrictService.GetUpgradeAbilities(districtId, buildingId);
	}

	public string GetRootLevelId(string buildingId)
	{
		return base.DistrictService.GetRootLevelId(buildingId);
	}

	public string GetRaceId()
	{
		return base.SettlementService.GetRaceId();
	}

	public int GetWallsAttack(int troopCount)
	{
		return base.MilitaryService.GetWallsStatsForTroopCount(troopCount).AttackVal;
	}

	public int GetWallsHP(int troopCount)
	{
		return base.MilitaryService.GetWallsStatsForTroopCount(troopCount).HPVal;
	}

	public WallsStatValues GetCurrentWallStats(string districtId)
	{
		return base.MilitaryService.GetWallsStats()[districtId];
	}

	public int GetItemsPerHour()
	{
		// The cast drops any fractional part of the service's value; 12.9 becomes 12.
		return (int)base.DistrictService.GetItemsPerHour();
	}

	public WallsStatValues GetPreviousWallStats(string districtId, string upgradeId)
	{
		// Looks up the upgrade that is this one's prerequisite in the same district. When that
		// upgrade is absent or has no troop-count mod, troop count 0 is used, so the result is the
		// walls' stats for zero troops.
		IUpgradeQuery upgrade = base.DistrictService.GetUpgrade(districtId, base.DistrictService.GetUpgradePrereq(districtId, upgradeId));
		int troopCount = 0;
		if (upgrade != null && upgrade.Mods.ContainsKey(BuildingScreenMediator.WALL_TC_MOD_ID))
		{
			// The mod value is cast to int, so any fractional troop count is cut off.
			troopCount = (int)upgrade.Mods[BuildingScreenMediator.WALL_TC_MOD_ID];
		}
		return base.MilitaryService.GetWallsStatsForTroopCount(troopCount);
	}

	public int GetFreeSlotsCount()
	{
		QueueData queueData = base.SettlementService.GetQueueData();
		// Builders minus queued items, so finished but uncollected items still count as occupied.
		// The result is zero or below when the queue holds as many items as there are builders, or
		// more.
		return queueData.NumBuilders - queueData.BuilderQueue.Count;
	}

	public int GetCollectSlotsCount()
	{
		QueueData queueData = base.SettlementService.GetQueueData();
		int count = 0;
		for (int i = 0; i < queueData.BuilderQueue.Count; i++)
		{
			QueueItem queueItem = queueData.BuilderQueue[i];
			// An item with no time left is finished and waiting to be collected; remaining times
			// of 0, 300 and 0 give a count of 2.
			if (queueItem.TimeRemaining == 0L)
			{
				count++;
			}
		}
		return count;
	}
}
