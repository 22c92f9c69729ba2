/*
 * Combines a commander's static spec, the race's level table and the player's live commander state
 * into one view, and derives combat, carry and speed totals from the army's troop slots. The
 * constructor fixes Level and NextLevel, either from experience or from the spec's initial level
 * when there is no live commander. It also precomputes the levels at which the slot count changes,
 * and runs CalculateStats only when an army with troop slots exists. CalculateStats rebuilds
 * CommanderStats and UnitStats from scratch, and RecalculateCommanderStats reruns it for another
 * army. Gathering progress is read either from the attached ResourceTile or, through
 * GetResourcesCollected, from a fresh request to the resource tile info service.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// This class holds calculated references and user data for a commander
    /// </summary>
    public class CommanderData
    {
        /// <summary>
        /// Rates copied from SpeedupConfig.HealingCost and SilverHealCost at construction; the two
        /// speedup cost properties hand them, with the remaining heal time, to the Utils cost
        /// helpers.
        /// </summary>
        private float _healSpeedupRate;
        private float _silverHealSpeedupRate;

        /// <summary>
        /// commander may be null, which makes IsLocked true, and rosterSlot may be null, which
        /// makes IsRostered false; only spec is checked for null here.
        /// </summary>
        internal CommanderData(RaceSpec raceSpec, SpeedupConfig speedupConfig, CommanderSpec spec, Commander commander, CommanderRosterSlot rosterSlot)
        {
            if (spec == null)
            {
                throw new ArgumentNullException("Cannot create commander data with null spec");
            }

            Spec = spec;
            Commander = commander;
            RosterSlot = rosterSlot;
            // RaceSpec has to be assigned before GetUnlockedLevels and the level lookups below
            // run, since both read RaceSpec.CommanderLevels.
            RaceSpec = raceSpec;

            _healSpeedupRate = speedupConfig.HealingCost;
            _silverHealSpeedupRate = speedupConfig.SilverHealCost;

            // Do up front, this way ids are known
            SlotUnlockLevels = GetUnlockedLevels();

            // Without a live commander the level comes from the spec's initial level id, and
            // NextLevel is the level whose id is one higher; GetLevelById returns null when no
            // level has that id, so NextLevel can be null at the top of the table.
            if (commander == null)
            {
                Level = RaceSpec.CommanderLevels.GetLevelById(Spec.InitialLevel);
                NextLevel = RaceSpec.CommanderLevels.GetLevelById(Spec.InitialLevel + 1);
            }
            else
            {
                // Use the current experience to determine level
                Level = RaceSpec.CommanderLevels.GetLevelForExp(commander.Exp);
                // Both lookups walk the same table by RequiredExp; NextLevel is null once the
                // experience already falls in the last level.
                NextLevel = RaceSpec.CommanderLevels.GetNextLevelForExp(commander.Exp);
            }

            // Calculate some stats
            if (Commander != null && commander.Army != null && Commander.Army.TroopSlots != null)
            {
                // When the commander, its army or its troop slots are missing, CalculateStats does
                // not run and CommanderStats and UnitStats stay null.
                CalculateStats(Commander.Army.TroopSlots);
            }
        }

        /// <summary>
        /// Name of district this commander is defending
        /// </summary>
        /// <value>The defending district.</value>
        public string DefendingDistrict
        {
            get;
            internal set;
        }

        /// <summary>
        /// Commander information for the user
        /// </summary>
        /// <value>The commander.</value>
        public Commander Commander
        {
            get;
            private set;
        }

        /// <summary>
        /// Specification, identifying information
        /// </summary>
        public CommanderSpec Spec
        {
            get;
            private set;
        }

        /// <summary>
        /// Identifier
        /// </summary>
        public int Id
        {
            get { return Spec.Id; }
        }

        /// <summary>
        /// Flag that describe whether this commander is locked or not
        /// </summary>
        /// <value><c>true</c> if this instance is locked; otherwise, <c>false</c>.</value>
        public bool IsLocked
        {
            get
            {
                return Commander == null; // If doesn't exist in chamber, then it's locked.
            }
        }

        /// <summary>
        /// Gets the level.
        /// </summary>
        /// <value>The level.</value>
        public CommanderLevel Level
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the next level.
        /// </summary>
        /// <value>The next level.</value>
        public CommanderLevel NextLevel
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads Commander without a null check, so it needs a live commander (IsLocked false); it
        /// is true only for an idle or defending commander that is not out of action, injured or
        /// healing and has at least one troop.
        /// </summary>
        public bool CanAttack
        {
            get
            {
                // Can only be attacked when at home and alive
                return (Commander.State == CommanderState.IDLE || Commander.State == CommanderState.DEFENDING) &&
                    !Commander.IsOutOfAction &&
                    !Commander.IsInjured &&
                    !Commander.IsHealing &&
                    Commander.Army != null &&
                    Commander.Army.TotalTroops > 0;
            }
        }

        public CommanderRosterSlot RosterSlot
        {
            get;
            private set;
        }

        public bool IsRostered
        {
            get
            {
                return !(RosterSlot == null);
            }
        }

        private RaceSpec RaceSpec
        {
            get;
            set;
        }

        private List<int> SlotUnlockLevels
        {
            get;
            set;
        }

        public CommanderStats CommanderStats
        {
            get;
            private set;
        }

        public ResourceTile ResourceTile
        {
            get;
            internal set;
        }

        /// <summary>
        /// Please use GetResourcesCollected for IAP support.
        /// </summary>
        public int ResourcesCollected
        {
            get
            {
                if (Commander != null && Commander.State == CommanderState.GATHERING && ResourceTile != null)
                {
                    // Caps the tile's collected amount at the army's total carry: with TotalCarry
                    // 500 and 620 collected on the tile this returns 500.
                    return Math.Min(CommanderStats.TotalCarry, ResourceTile.ResourcesCollected);
                }

                return 0;
            }
        }

        public delegate void GetResourcesCollectedCallback(int collected);

        /// <summary>
        /// Calls back with 0 straight away when the commander is not gathering or has no
        /// conquerable tile id; otherwise it calls back when the info service invokes the response
        /// delegate, using the same TotalCarry cap as ResourcesCollected.
        /// </summary>
        public void GetResourcesCollected(GetResourcesCollectedCallback callback)
        {
            // We only return the calculated progress if the unit is gathering and we know the resource tile data.
            if (Commander != null && Commander.State == CommanderState.GATHERING && !string.IsNullOrEmpty(Commander.DeploymentData.ConquerableTileId))
            {
                // Request for the latest ResourceTileInfo.
                var resourceTileInfoService = (IInfoService<ResourceTileInfo>)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.RESOURCE_TILE_INFO_SERVICE);
                resourceTileInfoService.Request(Commander.DeploymentData.ConquerableTileId, (userId, info) =>
                {
                    callback(Math.Min(CommanderStats.TotalCarry, info.ResourcesCollected));
                }, false);
            }
            else
            {
                callback(0);
            }
        }

        public long TravelTimeMiliseconds(int pathLength)
        {
            // Speed points are scaled by 0.01 and by the config's TravelMetric to give path units
            // per second, the path length is divided by that to get seconds, and the result is
            // multiplied by 1000. Example: Speed 50, SpeedBonus 0 and TravelMetric 2 give 1 unit
            // per second, so a path of 10 returns 10000. The math is done in float and the long
            // cast truncates.
            return (long)((pathLength / ((CommanderStats.Speed + CommanderStats.SpeedBonus) * 0.01f * KotrContext.Instance.Model.StaticModel.Config.TravelMetric)) * 1000f);
        }

        public float CarryCapacityProgress
        {
            get
            {
                // The TotalCarry > 0 check keeps this from dividing by zero; the callback version
                // below makes the same check.
                if (Commander != null && Commander.State == CommanderState.GATHERING && CommanderStats.TotalCarry > 0)
                {
                    // For example, 250 collected against a TotalCarry of 500 gives 0.5;
                    // ResourcesCollected already caps the numerator at TotalCarry, so the result
                    // is at most 1.
                    return (float)ResourcesCollected / (float)CommanderStats.TotalCarry;
                }
                else
                {
                    return 0.0f;
                }
            }
        }

        public delegate void GetCarryCapacityProgressCallback(float progress);

        public void GetCarryCapacityProgress(GetCarryCapacityProgressCallback callback)
        {
            // Builds on GetResourcesCollected, so the progress arrives whenever that callback
            // fires, and it is divided by the same TotalCarry.
            GetResourcesCollected((collected) =>
            {
                // Without stats or with a TotalCarry of zero the progress is 0.
                if (CommanderStats == null || CommanderStats.TotalCarry <= 0)
                {
                    callback(0.0f);
                    return;
                }
                callback(((float)collected / (float)CommanderStats.TotalCarry));
            });
        }

        public List<UnitStats> UnitStats
        {
            get;
            private set;
        }

        public List<CommanderLevel> GetCommanderLevels()
        {
            return RaceSpec.CommanderLevels.Levels;
        }

        /// <summary>
        /// Returns the ids of the levels where the slot count changes, starting with the first
        /// level. Example: levels with ids 1 to 5 and slots 2, 2, 3, 3, 4 yield 1, 3, 5. The list
        /// is built once and cached in SlotUnlockLevels, so later calls return the same instance.
        /// Levels must hold at least one entry, because levels[0] is read unconditionally.
        /// </summary>
        public List<int> GetUnlockedLevels()
        {
            // Lazy loaded stuff
            if (SlotUnlockLevels == null)
            {
                SlotUnlockLevels = new List<int>(RaceSpec.CommanderLevels.Levels.Count);

                List<CommanderLevel> levels = RaceSpec.CommanderLevels.Levels;
                
                // First one is always added automatically
                int prev = levels[0].Slots;
                SlotUnlockLevels.Add(levels[0].Id);
                for (int i = 1; i < levels.Count; i++)
                {
                    // Look for level ups with slot increases
                    if (prev != levels[i].Slots)
                    {
                        // prev holds the last slot count seen, so any change in slots, up or down,
                        // records that level's id.
                        SlotUnlockLevels.Add(levels[i].Id);
                        prev = levels[i].Slots;
                    }
                }
            }
            return SlotUnlockLevels;
        }

        /// <summary>
        /// The pending pve battle attached to this commander
        /// </summary>
        /// <value>The pve battle.</value>
        public Battle PendingBattle
        {
            get;
            internal set;
        }

        public int HealSpeedUpCost
        {
            get
            {
                if (Commander != null)
                {
                    // HealingTimeLeft is divided by 1000 and rounded to whole seconds before
                    // pricing. Math.Round rounds halves to even, so 90500 becomes 90 and 91500
                    // becomes 92. Without a commander the cost is 0.
                    return Utils.GetSpeedupCost((int)Math.Round(Commander.HealingTimeLeft / 1000.0f), _healSpeedupRate);
                }
                return 0;
            }
        }

        public int SilverSpeedUpCost
        {
            get
            {
                if (Commander != null)
                {
                    // Uses the same seconds conversion as HealSpeedUpCost, priced with the silver
                    // rate and the silver cost helper.
                    return Utils.GetSilverSpeedupCost((int)Math.Round(Commander.HealingTimeLeft / 1000.0f), _silverHealSpeedupRate);
                }
                return 0;
            }
        }

        /// <summary>
        /// Replaces UnitStats and CommanderStats with fresh objects, so every call starts from
        /// zero. For each slot with a UnitId above 0 it adds base attack, armour, carry and army
        /// points times the count. It then adds equipment modifiers times the count into the bonus
        /// totals, and applies the spec's troop multiplier to base plus equipment attack and
        /// armour. Speed becomes the count-weighted average of each slot's base speed plus its
        /// summed equipment speed mods, truncated to int.
        /// </summary>
        private void CalculateStats(List<IUnitSlot> slots)
        {
            UnitStats = new List<UnitStats>();
            CommanderStats = new CommanderStats();

            if (Commander != null)
            {
                Dictionary<int, int> units = new Dictionary<int, int>();

                // For each of the slots - calculate total stats and collect unit speeds
                foreach (IUnitSlot slot in slots)
                {
                    // Speed mods add once per piece of equipment, not per unit, unlike the attack,
                    // armour and carry mods.
                    int equipmentSpeedMod = 0;
                    if (slot.UnitId > 0) // if a unit
                    {
                        UnitSpec spec = RaceSpec.GetUnitSpec(slot.UnitId);
                        CommanderStats.Attack += (spec.BattleStats.Attack * slot.Count);
                        CommanderStats.Armour += (spec.BattleStats.Armour * slot.Count);
                        CommanderStats.Carry += (spec.BattleStats.Carry * slot.Count);
                        CommanderStats.ArmyPointsUsed += (spec.ArmyPoints * slot.Count);

                        // Find troop attack bonuses for this unit spec
                        float attackBonusMultiplier = 0.0f;
                        // Only the first bonus entry matching the unit id counts; with no match
                        // the multiplier stays 0 and no troop bonus is added.
                        foreach(TroopBonus troopBonus in Spec.TroopAttackBonuses)
                        {
                            if(troopBonus.UnitId == slot.UnitId)
                            {
                                attackBonusMultiplier = (float)troopBonus.Multiplier;
                                break;
                            }
                        }

                        // These running totals start at the slot's base values and collect
                        // equipment mods below, so the troop multiplier scales both. Example:
                        // attack 10, count 5, one item with AttackMod 2 and multiplier 0.5 give 50
                        // base attack and AttackBonus 10 from equipment, plus (int)(60 * 0.5) =
                        // 30, so 40 bonus in all.
                        int attackBonus = spec.BattleStats.Attack * slot.Count;
                        int armourBonus = spec.BattleStats.Armour * slot.Count;

                        foreach (int eqId in slot.Equipment)
                        {
                            if (eqId != 0)
                            {
                                Equipment equipment = RaceSpec.GetEquipmentFromId(eqId);
                                int equipmentAttackBonus = equipment.AttackMod * slot.Count;
                                CommanderStats.AttackBonus += equipmentAttackBonus;
                                attackBonus += equipmentAttackBonus;

                                int equipmentArmourBonus = equipment.ArmourMod * slot.Count;
                                CommanderStats.ArmourBonus += equipmentArmourBonus;
                                armourBonus += equipmentArmourBonus;

                                CommanderStats.CarryBonus += (equipment.CarryMod * slot.Count);
                                equipmentSpeedMod += equipment.SpeedMod;
                            }
                        }

                        // Add bonuses for troops
                        if (attackBonusMultiplier != 0.0f)
                        {
                            CommanderStats.AttackBonus += (int)(attackBonus * attackBonusMultiplier);
                            CommanderStats.ArmourBonus += (int)(armourBonus * attackBonusMultiplier);
                        }

                        // Slots with the same final speed share one dictionary key, so the average
                        // below is weighted by unit count.
                        int slowestSpeed = spec.BattleStats.Speed + equipmentSpeedMod;

                        // Count units per speed. This is used later to calculate the average speed.
                        if (units.ContainsKey(slowestSpeed))
                        {
                            units[slowestSpeed] += slot.Count;
                        }
                        else
                        {
                            units[slowestSpeed] = slot.Count;
                        }

                        // UnitStats gets one entry per unit slot, in slot order, holding base
                        // values only; equipment and troop bonuses go into CommanderStats alone.
                        UnitStats.Add(GetUnitStats(spec, slot.Count));
                    }
                }

                if (Level != null)
                {
                    // The share of the level's army point allowance in use; for example, 150
                    // points used at a level allowing 200 gives 0.75.
                    CommanderStats.ArmyPointsPercentage = (float)CommanderStats.ArmyPointsUsed / (float)Level.ArmyPoints;
                }
                else
                {
                    Logger.LogModel(LogLevel.WARN, "Level was null when recalculating stats");
                }

                // Example: 10 units at speed 30 and 5 at speed 60 give (300 + 300) / 15 = 40. An
                // army with no unit slots leaves amtAccum at 0, and Speed stays 0.
                var avgAccum = 0.0f;
                var amtAccum = 0.0f;
                var lenAccum = 0.0f;

                /* Iterate over our speed dictionary
                 * and average the speeds of all units, weighted by unit count.
                 */
                foreach (int toAccum in units.Keys)
                {
                    int idx = units[toAccum];

                    lenAccum += toAccum * idx;
                    amtAccum += idx;
                }

                if (amtAccum != 0.0f)
                {
                    avgAccum = lenAccum / amtAccum;
                }

                CommanderStats.Speed = (int)avgAccum;
                // TravelTimeMiliseconds adds SpeedBonus to Speed, so this reset feeds straight
                // into travel times.
                CommanderStats.SpeedBonus = 0;

                // Calculate buffs if in debug.
                if (KotrContext.Instance.IsDebug)
                {
                    var buff = (BuffService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.BUFF_SERVICE);

                    // Each buff adds a fraction on top: an attack of 100 with UserAttBuff 0.1
                    // becomes 110, and the (int) cast truncates the increment.
                    CommanderStats.Attack += (int)(CommanderStats.Attack * buff.UserAttBuff);
                    CommanderStats.AttackBonus += (int)(CommanderStats.AttackBonus * buff.UserAttBuff);
                    CommanderStats.Armour += (int)(CommanderStats.Armour * buff.UserHpBuff);
                    CommanderStats.ArmourBonus += (int)(CommanderStats.ArmourBonus * buff.UserHpBuff);
                    CommanderStats.Speed += (int)(CommanderStats.Speed * buff.UserSpeedBuff);
                    CommanderStats.SpeedBonus += (int)(CommanderStats.SpeedBonus * buff.UserSpeedBuff);
                }
            }
        }

        /// <summary>
        /// Base stats for count units of the spec; attack, armour and carry scale with count while
        /// Speed stays per unit. A null spec yields a UnitStats left at its default values.
        /// </summary>
        private UnitStats GetUnitStats(UnitSpec spec, int count)
        {
            UnitStats stats = new UnitStats();
            if (spec != null)
            {
                stats.Attack = spec.BattleStats.Attack * count;
                stats.Armour = spec.BattleStats.Armour * count;
                stats.Speed = spec.BattleStats.Speed;
                stats.Carry = spec.BattleStats.Carry * count;
            }
            return stats;
        }

        /*
         * Calculates attack and defense stats for a specific slot
         */
        public UnitStats GetUnitStats(IUnitSlot slot)
        {
            UnitSpec spec = RaceSpec.GetUnitSpec(slot.UnitId);
            UnitStats unitStats = GetUnitStats(spec, slot.Count);

            // Equipment bonuses
            foreach (int eqId in slot.Equipment)
            {
                if (eqId != 0)
                {
                    Equipment equipment = RaceSpec.GetEquipmentFromId(eqId);
                    unitStats.AttackBonus += equipment.AttackMod * slot.Count;
                    unitStats.ArmourBonus += equipment.ArmourMod * slot.Count;
                    unitStats.CarryBonus += (equipment.CarryMod * slot.Count);
                    unitStats.SpeedBonus += equipment.SpeedMod;
                }
            }

            return unitStats;
        }

        public void RecalculateCommanderStats(ArmyDescriptor army)
        {
            // Discards the previous stats and rebuilds them from army.Slots; Level is not
            // recomputed, so ArmyPointsPercentage still uses the level fixed at construction.
            CalculateStats(army.Slots);
        }
    }
}
