/*
 * Supplies the recruit panel with the troop pool, the keep upgrades that unlock each unit, and
 * recruiter queue counts. The constructor registers handlers and builds two maps from the keep
 * upgrade tree, one from unit id to localized upgrade name and one to upgrade id, and then fills
 * the panel. UpdateContents runs again on recruit and sync responses and on every periodic update.
 * The remaining public methods are queries the panel calls on demand.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class RecruitPanelMediator : BaseMediator
{
    private RecruitPanel _ui;

    /// <summary>
    /// Both maps are keyed by unit id; the first holds the localized upgrade name, the second the
    /// raw upgrade id.
    /// </summary>
    private Dictionary<int, string> _requiredBuildings = new Dictionary<int, string>();

    private Dictionary<int, string> _requiredBuildingIds = new Dictionary<int, string>();

    public RecruitPanelMediator(RecruitPanel ui)
    {
        _ui = ui;
        RegisterEvents();
        _requiredBuildings.Clear();
        _requiredBuildingIds.Clear();
        List<List<UpgradeQuery>> upgradeTree = DistrictService.GetUpgradeTree(Utilities.DISTRICT_KEEP);
        foreach (List<UpgradeQuery> tier in upgradeTree)
        {
            foreach (UpgradeQuery upgrade in tier)
            {
                List<string> upgradeAbilities = DistrictService.GetUpgradeAbilities(Utilities.DISTRICT_KEEP, upgrade.Id);
                foreach (string ability in upgradeAbilities)
                {
                    int unitId = -1;
                    // Abilities not starting with "UNIT" keep unitId -1, so their upgrade is
                    // stored under key -1.
                    if (ability.StartsWith("UNIT"))
                    {
                        // Substring(5) skips "UNIT" and one separator character, so "UNIT_12"
                        // gives 12; int.Parse throws if the remainder is not a number.
                        unitId = int.Parse(ability.Substring(5));
                    }
                    // Indexer assignment overwrites, so when several upgrades grant the same unit,
                    // the last one in tree order wins.
                    _requiredBuildings[unitId] = CreateLocalisableID(upgrade.Id, Utilities.DISTRICT_KEEP);
                    _requiredBuildingIds[unitId] = upgrade.Id;
                }
            }
        }
        UpdateContents();
    }

    private void Test()
    {
        UpdateContents();
    }

    private string CreateLocalisableID(string upgradeID, string districtId)
    {
        // The localization key is race id, district id and upgrade id joined by underscores.
        return L10NUtils.Localize(string.Format("{0}_{1}_{2}", SettlementService.GetRaceId(), districtId, upgradeID));
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();
        AddContextHandler("s_t_rec", HandleSpawnMilitary);
        AddContextHandler("SYNC_RESPONSE", HandleSyncResponse);
    }

    private void HandleSyncResponse(Event evt)
    {
        UpdateContents();
    }

    private void HandleSpawnMilitary(Event evt)
    {
        _ui.NotifyNetworkActivityComplete();
        UpdateContents();
    }

    public void UpdateContents()
    {
        int maxBattalionSize = 100000;
        List<UnitInfo> troopPool = base.MilitaryService.GetTroopPool(false);
        troopPool.Sort(delegate(UnitInfo lhs, UnitInfo rhs)
        {
            // Sorts by the id of the commander level needed to command the troop, then by unit id,
            // so units with equal level requirements keep a stable order.
            int lhsLevel = base.CommanderService.GetRequiredLevelToCommandTroop(lhs.Id).Id;
            int rhsLevel = base.CommanderService.GetRequiredLevelToCommandTroop(rhs.Id).Id;
            return (lhsLevel != rhsLevel) ? lhsLevel.CompareTo(rhsLevel) : lhs.Id.CompareTo(rhs.Id);
        });
        _ui.UpdateTroopPanels(troopPool, base.SettlementService.GetCurrentResources(), _requiredBuildings, _requiredBuildingIds, maxBattalionSize, false);
    }

    public override void PeriodicUpdate()
    {
        UpdateContents();
    }

    public UnitSpec GetUnitSpec(int unitId)
    {
        return base.MilitaryService.GetUnitSpec(unitId);
    }

    public int GetRequiredCommanderLevel(int unitId)
    {
        return base.CommanderService.GetRequiredLevelToCommandTroop(unitId).Id;
    }

    public void RecruitTroops(int unitId, int amount)
    {
        base.MilitaryService.RecruitUnits(unitId, amount);
    }

    public bool RecruitmentPossible()
    {
        // True while fewer items are queued than there are recruiters, for example 3 recruiters
        // and 2 queued.
        return base.SettlementService.GetQueueData().NumRecruiters > base.SettlementService.GetQueueData().RecruiterQueue.Count;
    }

    public int GetReserveCount(int unitId)
    {
        List<UnitInfo> troopPool = base.MilitaryService.GetTroopPool(false);
        // Returns the count of the first matching pool entry, or 0 when the unit is absent.
        foreach (UnitInfo unitInfo in troopPool)
        {
            if (unitInfo.Id == unitId)
            {
                return unitInfo.Count;
            }
        }
        return 0;
    }

    public int GetAssignedCount(int unitId)
    {
        List<CommanderData> allCommanders = base.CommanderService.GetAllCommanders(CommanderSpec.Platform.ALL);
        int assignedCount = 0;
        foreach (CommanderData commanderData in allCommanders)
        {
            // Commanders with no commander object or no units are skipped; counts from several
            // slots holding the same unit are summed.
            if (commanderData.Commander != null && commanderData.Commander.TotalUnits > 0)
            {
                List<IUnitSlot> troopSlots = commanderData.Commander.Army.TroopSlots;
                foreach (IUnitSlot slot in troopSlots)
                {
                    if (slot.UnitId == unitId)
                    {
                        assignedCount += slot.Count;
                    }
                }
            }
        }
        return assignedCount;
    }

    public int GetFreeSlotsCount()
    {
        QueueData queueData = base.SettlementService.GetQueueData();
        return queueData.NumRecruiters - queueData.RecruiterQueue.Count;
    }

    public int GetCollectSlotsCount()
    {
        QueueData queueData = base.SettlementService.GetQueueData();
        int count = 0;
        for (int i = 0; i < queueData.RecruiterQueue.Count; i++)
        {
            QueueItem queueItem = queueData.RecruiterQueue[i];
            // Only items whose remaining time is exactly 0 count as ready to collect.
            if (queueItem.TimeRemaining == 0L)
            {
                count++;
            }
        }
        return count;
    }
}
