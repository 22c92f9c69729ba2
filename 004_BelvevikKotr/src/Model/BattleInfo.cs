/*
 * Gives the outcome of a battle and the kind of battle fought.
 */
#region

using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Buffs;

#endregion

namespace Belvevik.Kotr.Model {
    /// <summary>
    /// Numbering starts at 1, so default(BattleOutcome) is 0, which matches no named outcome.
    /// </summary>
    public enum BattleOutcome {
        WIN = 1,
        LOSE = 2,
        SHIELDED = 3
    }
    public enum BType { RAID, PVE, RESOURCE_TILE, INTERCEPTION, SCOUT, UNKNOWN } 
}
