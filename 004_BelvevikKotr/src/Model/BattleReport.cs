/*
 * Builds a display-ready battle report from a parsed BattleResult. The constructor copies
 * identities, levels, outcome flags, spoils and the log, and splits KEEP out of the targeted
 * districts. It then calls SetupTroops once per side to merge that side's commander slots into
 * per-unit troop totals and per-commander injury summaries. The cross-realm XP bonus is read from
 * the static config in KotrContext, so the context model must be loaded before a report is built.
 * Reports compare and hash by Id alone.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
	public class BattleReport
	{
        BattleOutcome _result;
        Model.KingdomInfo.KingdomInfo _defenderInfo;
        List<int> _wallLevels;

        public BattleReport( Model.Battles.BattleResult result )
        {
            Id = result.Id;
            AttackerId = result.AttackerResult.UserId;
            AttackerName = result.AttackerResult.Name;
            AttackerSigil = result.AttackerResult.Sigil;
            DefenderId = result.DefenderResult.UserId;
            DefenderName = result.DefenderResult.Name;
            DefenderSigil = result.DefenderResult.Sigil;
            IsAttacker = result.IsAttacker;
            // The win and shield flags are exact, case-sensitive string matches on the win status;
            // any other value leaves them false.
            IsWinner = result.OurResult.WinStatus.Equals("WIN");
            IsDefenderShielded = result.DefenderResult.WinStatus.Equals("SHIELDED");
            Result = result.OurResult.Result;
            TargetedDistricts = result.Targets;
            WallLevels = result.WallLevels;
            AttackerLevel = result.AttackerResult.PlayerLevel;
            DefenderLevel = result.DefenderResult.PlayerLevel;

            // KEEP is reported through KeepAttacked instead of being counted as a district:
            // targets KEEP, A and B give KeepAttacked true and DistrictsAttacked 2. List.Remove
            // drops only the first KEEP entry.
            if (result.Targets.Contains("KEEP"))
            {
                KeepAttacked = true;
                TargetedDistricts.Remove("KEEP");
            }
            else
            {
                KeepAttacked = false;
            }

            // Counted after the KEEP removal above, so these two steps must stay in this order.
            DistrictsAttacked = TargetedDistricts.Count;
            ServerBattleTime = result.ServerBattleTime;

            AttackingCommanders = new Dictionary<int, BattleCommander>();
            DefendingCommanders = new Dictionary<int, BattleCommander>();

            BattleType = result.BattleType;
            BattleLog = result.BattleLog;

            AttackingTroops = new List<UnitSlot>();
            DefendingTroops = new List<UnitSlot>();
            // Each side gets its own list and dictionary, so attacker and defender units and
            // commanders are never merged together.
            SetupTroops(result.AttackerResult.CommanderResults, AttackingTroops, AttackingCommanders);
            SetupTroops(result.DefenderResult.CommanderResults, DefendingTroops, DefendingCommanders);

            Spoils = result.Spoils;
            IsCrossRealm = result.IsCrossRealm;

            XpBonus = 0f;
            // The bonus applies only when this report belongs to the attacker in a cross-realm
            // battle; otherwise it stays 0.
            if(IsCrossRealm && IsAttacker)
            {
                XpBonus += Context.KotrContext.Instance.Model.StaticModel.Config.CrossRealmAttackBonus;
            }

            AttackerInfo = result.AttackerResult.Info;
            DefenderInfo = result.DefenderResult.Info;
        }

        public string Id { get; protected set; }

        public bool IsWinner { get; protected set; }

        protected BattleOutcome Result
        {
            set { _result = value; }
        }

        public bool IsAttacker { get; protected set; }

        public string AttackerName { get; protected set; }

        public string AttackerId { get; protected set; }

        public string AttackerSigil { get; protected set; }

        public Model.KingdomInfo.KingdomInfo AttackerInfo { get; protected set; }

        public string DefenderName { get; protected set; }

        public string DefenderId { get; protected set; }

        public string DefenderSigil { get; protected set; }

        protected Model.KingdomInfo.KingdomInfo DefenderInfo
        {
            set { _defenderInfo = value; }
        }

        public int DistrictsAttacked { get; protected set; }

        public bool KeepAttacked { get; protected set; }

        public bool IsDefenderShielded { get; protected set; }

        public Dictionary<int, BattleCommander> AttackingCommanders { get; protected set; }

        public Dictionary<int, BattleCommander> DefendingCommanders { get; protected set; }

        public List<UnitSlot> AttackingTroops { get; protected set; }

        public List<UnitSlot> DefendingTroops { get; protected set; }

        // eta
        public CustomDateTime ServerBattleTime { get; protected set; }

        /// <summary>
        /// Converts the server-side battle time to local device time on each read.
        /// </summary>
        public  CustomDateTime BattleTime
        {
            get { return Belvevik.Kotr.Service.ServerSync.ServerToLocal(ServerBattleTime); }
        }

	    public Model.Battles.Spoils Spoils { get; protected set; }

        public string BattleType { get; protected set; }

        public List<string> TargetedDistricts { get; protected set; }
        
        protected List<int> WallLevels
        {
            set { _wallLevels = value; }
        }

	    public Model.Battles.BattleLog BattleLog { get; private set; }

        public int AttackerLevel { get; private set; }

        public int DefenderLevel { get; private set; }

        public float XpBonus { get; private set; }

        public bool IsCrossRealm { get; private set; }

        /// <summary>
        /// Merges one side's commander results. Slots are matched by UnitId against troopList with
        /// a linear search. A unit id not yet in the list gets a new UnitSlot typed from the
        /// military service's unit spec, and a repeated id adds to the existing Count and Injured.
        /// </summary>
        private void SetupTroops(
            Dictionary<int, Model.Battles.CommanderBattleResult> commanderResults, 
			List<UnitSlot> troopList, 
			Dictionary<int, BattleCommander> commanderInfo
		)
		{
		    // The service is fetched once per call and cast to MilitaryService; it is used only to
		    // look up the type of a unit id not yet in the list.
		    var militaryService = (Belvevik.Kotr.Service.MilitaryService)Belvevik.Kotr.Context.KotrContext.Instance.Services.GetService(Context.KotrContext.ServiceType.MILITARY_SERVICE);
		    foreach(var kv in commanderResults)
		    {
                var infoId = kv.Key;
                int totalInfo = 0;
                int injuredInfo = 0;
                foreach(var unit in kv.Value.Slots)
                {
                    // We ignore empty slots
                    if (unit.UnitId == 0 || unit.Total == 0) continue;

                    // Skipped slots add to neither the merged list nor the commander's injury
                    // totals.
                    UnitSlot found = null;
                    foreach (var existingSlot in troopList)
                    {
                        if (existingSlot.UnitId == unit.UnitId)
                        {
                            found = existingSlot;
                            break;
                        }
                    }

                    if (found == null)
                    {
                        found = new UnitSlot(unit.UnitId, unit.Total, unit.Injured, militaryService.GetUnitSpec(unit.UnitId).Type);
                        troopList.Add(found);
                    }
                    else
                    {
                        found.Count += unit.Total;
                        found.Injured += unit.Injured;
                    }

                    totalInfo += unit.Total;
                    injuredInfo += unit.Injured;
                }

                // A commander with no counted troops defaults to 1 and is treated as fully
                // injured; otherwise, two slots of 10 with 4 and 1 injured give 5/20 = 0.25.
                float percInjured = 1f;
                if (totalInfo > 0) percInjured = (float)injuredInfo / (float)totalInfo;
                // Keyed by the commander id from the source dictionary; the indexer overwrites
                // rather than throwing if the same key recurs.
                commanderInfo[infoId] = new BattleCommander(percInjured, kv.Value.ExpGained, kv.Value.CommanderLevel);
            }
        }

        /// <summary>
        /// Sums Count over the merged slots, where each Count holds the Total values that
        /// SetupTroops added up for that unit.
        /// </summary>
        private int GetTroopCount( List<UnitSlot> units)
        {
            int sum = 0;
            foreach (var unit in units)
            {
                sum += unit.Count;
            }

            return sum;
        }

        public int GetAttackingTroopCount()
        {
            return GetTroopCount(AttackingTroops);
        }

        public int GetDefendingTroopCount()
        {
            return GetTroopCount(DefendingTroops);
        }

        /// <summary>
        /// Equal only to another object of exactly the BattleReport type with the same Id; two
        /// reports whose Ids are both null also compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (object.ReferenceEquals(this, obj)) return true;

            if (obj.GetType() != typeof(BattleReport)) return false;

            var that = (BattleReport) obj;

            return Id == that.Id;
        }

        public override int GetHashCode()
        {
            // Hashes the Id alone, matching Equals; a null Id hashes to 0.
            return Id != null ? Id.GetHashCode() : 0;
        }
    }
}
