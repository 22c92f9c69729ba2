/*
 * Bundles the data a commander status view may draw on: commander, user id, kingdom resources,
 * gold, total heal time, PvE target and battle report.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Pve;

public struct CommanderStatusData
{
    public CommanderData commanderData;
    public bool dontClearForUnknown;
    public string userId;
    public Belvevik.Kotr.Model.Resources kingdomResources;
    public int goldAmount;
    public long totalHealTime;
    public Target pveTarget;
    public BattleReport report;
}
