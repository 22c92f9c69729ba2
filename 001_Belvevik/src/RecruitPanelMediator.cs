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

    private Dictionary<int, string> _requiredBuildings = new Dictionary<int, string>();

    private Dictionary<int, string> _requiredBuildingIds = new Dictionary<int, string>();

    /// <summary>
    /// Builds a map from unit id to the localised name and the raw id of the keep upgrade that
    /// unlocks that unit.
    /// </summary>
    public RecruitPanelMediator(RecruitPanel ui)
    {
        _ui = ui;
        RegisterEvents();
        _requiredBuildings.Clear();
        _requiredBuildingIds.Clear();
        List<List<UpgradeQuery>> upgradeTree = DistrictService.GetUpgradeTree(Utilities.DISTRICT_KEEP);
        foreach (List<UpgradeQuery> item in upgradeTree)
        {
            foreach (UpgradeQuery item2 in item)
            {
                List<string> upgradeAbilities = DistrictService.GetUpgradeAbilities(Utilities.DISTRICT_KEEP, item2.Id);
                foreach (string item3 in upgradeAbilities)
                {
                    int num = -1;
                    // Abilities are read as "UNIT" plus one separator character plus a number, so
                    // "UNIT_12" maps to unit 12; int.Parse throws if the rest is not numeric.
                    if (item3.StartsWith("UNIT"))
                    {
                        num = int.Parse(item3.Substring(5));
                    }
                    // A later upgrade in the tree that lists the same unit replaces the earlier
                    // entry.
                    _requiredBuildings[num] = CreateLocalisableID(item2.Id, Utilities.DISTRICT_KEEP);
                    _requiredBuildingIds[num] = item2.Id;
                }
            }
        }
        // Runs after the dictionaries are filled, since the panel reads them.
        UpdateContents();
    }

    private void Test()
    {
        UpdateContents();
    }

    private string CreateLocalisableID(string upgradeID, string districtId)
    {
        // Key has the form race_district_upgrade before localisation.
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

    /// <summary>
    /// Refreshes the recruit panels, ordered by the commander level needed for each troop and then
    /// by unit id, so the order stays stable when levels are equal.
    /// </summary>
    public void UpdateContents()
    {
        int maxBattalionSize = 100000;
        List<UnitInfo> troopPool = base.MilitaryService.GetTroopPool(false);
        troopPool.Sort(delegate(UnitInfo lhs, UnitInfo rhs)
        {
            int id = base.CommanderService.GetRequiredLevelToCommandTroop(lhs.Id).Id;
            int id2 = base.CommanderService.GetRequiredLevelToCommandTroop(rhs.Id).Id;
            return (id != id2) ? id.CompareTo(id2) : lhs.Id.CompareTo(rhs.Id);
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
        // True only while fewer items are queued than there are recruiters.
        return base.SettlementService.GetQueueData().NumRecruiters > base.SettlementService.GetQueueData().RecruiterQueue.Count;
    }

    public int GetReserveCount(int unitId)
    {
        List<UnitInfo> troopPool = base.MilitaryService.GetTroopPool(false);
        foreach (UnitInfo item in troopPool)
        {
            if (item.Id == unitId)
            {
                return item.Count;
            }
        }
        return 0;
    }

    public int GetAssignedCount(int unitId)
    {
        // Only commanders that have units count; slots of the same unit id are summed across all
        // armies.
        List<CommanderData> allCommanders = base.CommanderService.GetAllCommanders(CommanderSpec.Platform.ALL);
        int num = 0;
        foreach (CommanderData item in allCommanders)
        {
            if (item.Commander != null && item.Commander.TotalUnits > 0)
            {
                List<IUnitSlot> troopSlots = item.Commander.Army.TroopSlots;
                foreach (IUnitSlot item2 in troopSlots)
                {
                    if (item2.UnitId == unitId)
                    {
                        num += item2.Count;
                    }
                }
            }
        }
        return num;
    }

    public int GetFreeSlotsCount()
    {
        QueueData queueData = base.SettlementService.GetQueueData();
        // Can go negative if the queue ever holds more items than there are recruiters.
        return queueData.NumRecruiters - queueData.RecruiterQueue.Count;
    }

    public int GetCollectSlotsCount()
    {
        QueueData queueData = base.SettlementService.GetQueueData();
        int num = 0;
        for (int i = 0; i < queueData.RecruiterQueue.Count; i++)
        {
            QueueItem queueItem = queueData.RecruiterQueue[i];
            // Items with no time left are finished and waiting to be collected.
            if (queueItem.TimeRemaining == 0L)
            {
                num++;
            }
        }
        return num;
    }
}
