/*
 * Answers military queries from the cached game model: troop pool counts, recruitment and research
 * queues, equipment choice and stats, wall strength and army-composition ratings. Update copies
 * references out of KotrModel (military state, race and district specs, config, pending tasks), so
 * it has to run before the other methods, which read those references without assigning to them.
 * Recruiting, researching, speeding up research and disbanding are not applied here; they are
 * dispatched as events on the context for other code to carry out. The stat helpers combine unit
 * specs with equipment modifiers or army points into display values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using UnityEngine;

namespace Belvevik.Kotr.Service {
	public class MilitaryService : BaseService, IMilitaryService, IModelService {
		/// <summary>
		/// Pending task lists taken from the model on Update; the recruitment and research queries
		/// read from it, and it is null before the first Update.
		/// </summary>
		private TaskQueue _taskQueue;
		private Spawner _keepDistrict;

		private float _elapsed;
		private MaintenanceConfig _maintenanceConfig;
		private Dictionary<string, District> _districtSpecs;
		private static Dictionary<string, int> _unitIndexLookup;

		public MilitaryService(Belvevik.RoboPuppy.Context context) : base(context) {
		}

		public Military Military { get; private set; }

		private Spawner KeepDistrict {
			set { this._keepDistrict = value; }
		}

		public Dictionary<string, RaceSpec> RaceSpecs { get; private set; }

		private Dictionary<string, District> DistrictSpecs {
			set { this._districtSpecs = value; }
		}

		public MaxStatValues MaximumStatValues { get; private set; }

		public RaceSpec CurrentRace { get; private set; }

		/// <summary>
		/// Read from the KEEP district spec on each Update; a value of 0 makes
		/// GetTotalRecruitmentTimeRemaining return null instead of a sum.
		/// </summary>
		public int VirtualWorkers { get; private set; }

		public Config Config { get; private set; }

		public Dictionary<string, WallState> GetWalls() {
			return this.Military.Walls;
		}

		/// <summary>
		/// Refreshes every cached reference from the new model, so queries after this call see the
		/// latest military state, specs and task queue.
		/// </summary>
		public override void Update(KotrModel model) {
			this.Military = model.Military;
			this.Config = KotrContext.Instance.Model.StaticModel.Config;
			this.KeepDistrict = (Spawner) model.Districts.getDistrict("KEEP");
			this.VirtualWorkers =
				model.StaticModel.DistrictSpecs["KEEP"].VirtualWorkers;
			this.RaceSpecs = model.StaticModel.RaceSpecs;
			this.DistrictSpecs = model.Districts.DistrictDict;
			this.CurrentRace = model.Kingdom.RaceSpec;

			this._taskQueue = model.PendingTasks;
			// The maxima depend only on static race specs. They are computed on the first Update,
			// and again on any later Update while the cached Defense is still 0.
			if (MaximumStatValues.Defense == 0) {
				CalculateMaxStatValues();
			}
		}

		/// <summary>
		/// Scales attack by unit type. For example, a RANGED unit with Attack 5 gives 15, a
		/// MANOEUVRE unit gives 10, and any other type gives 5.
		/// </summary>
		private int GetLethalDamage(UnitSpec unit) {
			switch (unit.Type) {
				case "MANOEUVRE":
					return unit.BattleStats.Attack * 2;
				case "RANGED":
					return unit.BattleStats.Attack * 3;
				default:
					return unit.BattleStats.Attack;
			}
		}

		private int GetStealth(UnitSpec unit) {
			return 0;
		}

		/// <summary>
		/// Searches the whole pool, locked units included, and returns the Count of the first entry
		/// with a matching Id. It returns 0 when no entry matches.
		/// </summary>
		public int GetNumAvailableUnits(int unitId) {
			foreach (UnitInfo unitInfo in GetTroopPool(false)) {
				if (unitInfo.Id == unitId) {
					return unitInfo.Count;
				}
			}

			return 0;
		}

		/// <summary>
		/// Sums Count over the whole pool, locked units included. An empty pool gives 0.
		/// </summary>
		public int GetTotalPooledTroops() {
			int total = 0;
			foreach (var unitInfo in GetTroopPool(false)) {
				total += unitInfo.Count;
			}

			return total;
		}

		/// <summary>
		/// Takes the maximum of each stat over every unit of every race. The result is built in a
		/// fresh value and assigned at the end, so the property switches from the old maxima to the
		/// new ones in one step.
		/// </summary>
		public void CalculateMaxStatValues() {
			MaxStatValues maxStatValues = new MaxStatValues();
			foreach (var raceSpec in RaceSpecs.Values) {
				for (int i = 0; i < raceSpec.UnitSpecs.Count; i++) {
					// Every modifier starts at 1f, so each product equals the raw stat. The int
					// casts truncate any fractional part.
					var modifier = new MilitaryService.UnitStatsModifier(1f);
					// Unit id 10 contributes only stealth and move rate. Every other unit
					// contributes only defense and lethal damage.
					if (raceSpec.UnitSpecs[i].Id != 10) {
						maxStatValues.Defense = Math.Max(maxStatValues.Defense,
							(int) (raceSpec.UnitSpecs[i].BattleStats.Armour*modifier.DefenseMod));
						maxStatValues.LethalDamage = Math.Max(maxStatValues.LethalDamage,
							(int) (GetLethalDamage(raceSpec.UnitSpecs[i])*modifier.LethalDamageMod));
					} else {
						maxStatValues.Stealth = Math.Max(maxStatValues.Stealth,
							(int) (GetStealth(raceSpec.UnitSpecs[i])*modifier.StealthMod));
						maxStatValues.MoveRatePerSecond = Math.Max(maxStatValues.MoveRatePerSecond,
							raceSpec.UnitSpecs[i].BattleStats.Speed*modifier.MoveRateMod);
					}
				}
			}
			MaximumStatValues = maxStatValues;
		}

		/// <summary>
		/// Looks up the unit in the TRINITY race spec, whatever CurrentRace is set to.
		/// </summary>
		public UnitSpec GetUnitSpec(int unitId) {
			return RaceSpecs["TRINITY"].GetUnitSpec(unitId);
		}

		/// <summary>
		/// When unlockedOnly is false, it returns Military.TroopPool itself, so changes made to
		/// that list by the caller are changes to the model's list. When unlockedOnly is true, it
		/// returns a new list holding the unlocked entries.
		/// </summary>
		public List<UnitInfo> GetTroopPool(bool unlockedOnly = false) {
			if (unlockedOnly) {
				List<UnitInfo> list = new List<UnitInfo>();
				foreach (var unitInfo in Military.TroopPool) {
					if (unitInfo.Unlocked) {
						list.Add(unitInfo);
					}
				}

				return list;
			}
			return Military.TroopPool;
		}

		/// <summary>
		/// Only dispatches a RECRUITER task event for the KEEP district; the queue and the pool
		/// change only when other code handles the event.
		/// </summary>
		public void RecruitUnits(int unitId, int count) {
			Context.Dispatch(new AsyncTaskEvent(QueueData.QueueType.RECRUITER, unitId,
				"KEEP", count));
		}

		/// <summary>
		/// Adds up ItemCount over every queued recruitment task in a long total. An empty queue
		/// gives 0.
		/// </summary>
		public long GetTotalTroopsRecruiting() {
			long total = 0L;
			foreach (var task in this._taskQueue.MilitaryRecruitment) {
				total += task.ItemCount;
			}
			return total;
		}

		/// <summary>
		/// Returns null when there are no virtual workers. Otherwise it returns the sum of
		/// RemainingTime over all recruitment tasks, which is 0 for an empty queue.
		/// </summary>
		public long? GetTotalRecruitmentTimeRemaining() {
			if (VirtualWorkers == 0) {
				return null;
			}
			long total = 0L;
			foreach (var task in this._taskQueue.MilitaryRecruitment) {
				total += task.RemainingTime;
			}
			return total;

		}

		public List<PendingTask> CurrentRecruitmentTasks() {
			return this._taskQueue.MilitaryRecruitment;
		}

		public List<Equipment> GetEquipmentForTroop(int unitId, EquipmentType equipmentType) {
			return RaceSpecs["TRINITY"].GetEquipmentForTroop(unitId, equipmentType);
		}

		public int[] GetUnlockedEquipmentIds() {
			return Military.AvailableEquipment;
		}
		public Equipment GetEquipmentFromId(int equipmentId) {
			return RaceSpecs["TRINITY"].GetEquipmentFromId(equipmentId);
		}

		public List<int> GetBaseEquipmentForUnit(int unitId) {
			return RaceSpecs["TRINITY"].GetBaseEquipmentForUnit(unitId);
		}
		public int GetEquipmentLevelFromId(int equipmentId) {
			return RaceSpecs["TRINITY"].GetEquipmentLevelFromId(equipmentId);
		}

		/// <summary>
		/// Fills the WEAPON, ARMOUR, SHIELD and BAG slots in that order against one budget, the
		/// unit's EquipmentPoints. For example, with 10 points and weapons costing 2, 4 and 7, all
		/// unlocked, each cost in turn fits the 10 points left, so the 7-point weapon is kept and
		/// ARMOUR then has 3 points.
		/// </summary>
		public List<int> GetBestEquipmentForUnit(int unitId) {
			List<int> list = new List<int>();
			int equipmentPoints = GetUnitSpec(unitId).EquipmentPoints;
			int spent = 0;
			int spentWithCandidate = 0;

			var equipments = GetEquipmentForTroop(unitId, EquipmentType.WEAPON);
			int id = -1;
			// Walks the list from the start. Each unlocked entry that fits the points left
			// replaces the previous pick, and the first entry that fails either test ends this
			// slot.
			for (int i = 0; i < equipments.Count; i++) {
				int candidateId = equipments[i].Id;
				int candidatePoints = equipments[i].EquipmentPoints;
				if (Military.AvailableEquipment.Contains(candidateId) && candidatePoints <= equipmentPoints - spent) {
					id = candidateId;
					// spentWithCandidate holds the running spend including the candidate, and spent
					// takes it only once the slot is settled, so later candidates in the same slot
					// are checked against the points left before this slot.
					spentWithCandidate = spent + candidatePoints;
				} else {
					spent = spentWithCandidate;
					break;
				}
			}

			// When no entry qualified, nothing is added for this slot and spent keeps its value,
			// so the next slot gets the same remaining budget.
			if (id > -1) {
				list.Add(id);
				spent = spentWithCandidate;
			}
			equipments = GetEquipmentForTroop(unitId, EquipmentType.ARMOUR);
			id = -1;
			for (int j = 0; j < equipments.Count; j++) {
				int candidateId = equipments[j].Id;
				int candidatePoints = equipments[j].EquipmentPoints;
				if (Military.AvailableEquipment.Contains(candidateId) && candidatePoints <= equipmentPoints - spent) {
					id = candidateId;
					spentWithCandidate = spent + candidatePoints;
				} else {
					spent = spentWithCandidate;
					break;
				}
			}
			if (id > -1) {
				list.Add(id);
				spent = spentWithCandidate;
			}
			equipments = GetEquipmentForTroop(unitId, EquipmentType.SHIELD);
			id = -1;
			for (int k = 0; k < equipments.Count; k++) {
				int candidateId = equipments[k].Id;
				int candidatePoints = equipments[k].EquipmentPoints;
				if (Military.AvailableEquipment.Contains(candidateId) && candidatePoints <= equipmentPoints - spent) {
					id = candidateId;
					spentWithCandidate = spent + candidatePoints;
				} else {
					spent = spentWithCandidate;
					break;
				}
			}
			if (id > -1) {
				list.Add(id);
				spent = spentWithCandidate;
			}
			equipments = GetEquipmentForTroop(unitId, EquipmentType.BAG);
			id = -1;
			for (int l = 0; l < equipments.Count; l++) {
				int candidateId = equipments[l].Id;
				int candidatePoints = equipments[l].EquipmentPoints;
				if (Military.AvailableEquipment.Contains(candidateId) && candidatePoints <= equipmentPoints - spent) {
					id = candidateId;
					spentWithCandidate = spent + candidatePoints;
				} else {
					spent = spentWithCandidate;

					break;
				}
			}
			if (id > -1) {
				list.Add(id);
				spent = spentWithCandidate;
			}
			return list;
		}

		/// <summary>
		/// Only dispatches a RESEARCHER task event for the KEEP district. IsEquipmentResearching
		/// becomes true only once the task appears in the research queue.
		/// </summary>
		public void ResearchEquipment(int equipmentId) {
			Context.Dispatch(new AsyncTaskEvent(QueueData.QueueType.RESEARCHER, equipmentId,
				"KEEP"));
		}
		public void SpeedupResearch (int equipmentId) {
			Context.Dispatch(new SpeedupTaskEvent(QueueData.QueueType.RESEARCHER, equipmentId));
		}

		/// <summary>
		/// RemainingTime is divided by 1000 with truncation before pricing, so 65400 becomes 65. It
		/// throws ArgumentException when no pending research task has this equipment id.
		/// </summary>
		public int GetResearchSpeedupCost(int equipmentId) {
			foreach (var task in GetPendingResearch()) {
				if (task.ItemId == equipmentId) {
					return Utils.GetSpeedupCost((int)(task.RemainingTime / 1000), Config.SpeedupConfig.EquipmentCost);
				}
			}

			throw new ArgumentException("Invalid equipment ID specified");
		}

		public List<PendingTask> GetPendingResearch() {
			return this._taskQueue.Research;
		}

		public bool IsEquipmentResearching(int equipmentId) {
			foreach (var task in this._taskQueue.Research) {
				if (task.ItemId == equipmentId) {
					return true;
				}
			}

			return false;
		}

		public void DisbandTroops(int unitId, int count) {
			Context.Dispatch(new DisbandMilitaryEvent(unitId, count));
		}

		/// <summary>
		/// Wall HP grows linearly with garrison size; 3 troops with WallsHp 50 give 150.
		/// GetWallAttackForTroopCount works the same way with WallsAttack.
		/// </summary>
		public int GetWallHpForTroopCount(int troopCount) {
			return troopCount*this.Config.WallsHp;
		}

		public int GetWallAttackForTroopCount(int troopCount) {
			return troopCount*this.Config.WallsAttack;
		}

		/// <summary>
		/// Throws KeyNotFoundException when the district has no wall entry, because the dictionary
		/// indexer is used.
		/// </summary>
		public int GetWallHp(string districtId) {
			WallState wallState = this.Military.Walls[districtId];
			return GetWallHpForTroopCount(wallState.TroopCount);
		}

		public int GetWallAttack(string districtId) {
			WallState wallState = this.Military.Walls[districtId];
			return GetWallAttackForTroopCount(wallState.TroopCount);
		}

		public WallsStatValues GetWallsStatsForTroopCount(int troopCount) {
			return new WallsStatValues {
				AttackVal = GetWallAttackForTroopCount(troopCount),
				HPVal = GetWallHpForTroopCount(troopCount)
			};
		}

		/// <summary>
		/// Builds a new dictionary with one entry per district that has walls, each holding the
		/// attack and HP of its current garrison.
		/// </summary>
		public Dictionary<string, WallsStatValues> GetWallsStats() {
			Dictionary<string, WallsStatValues> dictionary = new Dictionary<string, WallsStatValues>();
			foreach(var districtId in this.Military.Walls.Keys) {


				var stats = new WallsStatValues();
			stats.AttackVal = GetWallAttack(districtId);
				stats.HPVal = GetWallHp(districtId);
			dictionary.Add(districtId, stats);
		}
			return dictionary;
		}
		/// <summary>
		/// Base stats come from the CurrentRace spec. Equipment bonuses are summed into separate
		/// Bonus fields and are not added to the base values.
		/// </summary>
		public UnitStats GetUnitStatsWithEquipment(int unitId, List<int> assignedEquipment) {
			UnitSpec unitSpec = this.CurrentRace.GetUnitSpec(unitId);
			UnitStats unitStats = new UnitStats();
			unitStats.Attack = unitSpec.BattleStats.Attack;
			unitStats.Armour = unitSpec.BattleStats.Armour;
			unitStats.Speed = unitSpec.BattleStats.Speed;
			unitStats.Carry = unitSpec.BattleStats.Carry;
			foreach (int equipmentId in assignedEquipment) {
				// Entries equal to 0 are skipped and do not trigger an equipment lookup.
				if (equipmentId != 0) {
					Equipment equipment = this.CurrentRace.GetEquipmentFromId(equipmentId);
					unitStats.AttackBonus += equipment.AttackMod;
					unitStats.ArmourBonus += equipment.ArmourMod;
					unitStats.CarryBonus += equipment.CarryMod;
					unitStats.SpeedBonus += equipment.SpeedMod;
				}
			}
			return unitStats;
		}

		/// <summary>
		/// Averages each unit's four strong-vs ratings, weighted by that slot's share of total army
		/// points (Count times ArmyPoints). For example, with 10 units at 2 points and 5 at 6
		/// points, the shares are 20/50 and 30/50, so ratings 5 and 10 give 2 + 6 = 8.
		/// </summary>
		public StrongVsStats GetStrongVsStats(List<IUnitSlot> slots) {

			StrongVsStats stats = new StrongVsStats();
			List<int> slotPoints = new List<int>(slots.Count);
			int totalPoints = 0;
			foreach (IUnitSlot slot in slots) {
				int points = 0;
				if (slot.UnitId > 0) {
					UnitSpec unitSpec = this.GetUnitSpec(slot.UnitId);
					points = slot.Count*unitSpec.ArmyPoints;
				}
				// An entry is added for every slot, including empty ones, so slotPoints stays
				// aligned with the slot order that the second loop walks by slotIndex.
				slotPoints.Add(points);
				totalPoints += points;
			}

			int slotIndex = 0;
			float[] weighted = new float[4];
			foreach (IUnitSlot slot in slots) {
				// Empty slots, zero counts and an army with no points add nothing. An army with no
				// points therefore rates 0 on all four stats.
				if (slot.UnitId > 0 && slot.Count > 0 && totalPoints > 0) {
					float share = (float)slotPoints[slotIndex]/totalPoints;
					UnitSpec unitSpec = this.GetUnitSpec(slot.UnitId);
					StrongVsStats strongVsStats = StrongVsStats.FromUnitSpec(unitSpec);
					weighted[0] += strongVsStats.stats[0]*share;
					weighted[1] += strongVsStats.stats[1]*share;
					weighted[2] += strongVsStats.stats[2]*share;
					weighted[3] += strongVsStats.stats[3]*share;
				}
				slotIndex++;
			}
			for (var i = 0; i < 4; i++) {
				// Each weighted average is rounded up, so 7.2 becomes 8.
				stats.stats[i] = Mathf.CeilToInt(weighted[i]);
			}

			return stats;
		}

		/// <summary>
		/// Returns the previous stats, with deltas giving the change the new slots would cause. For
		/// example, old 8 and new 11 give stats 8 and delta 3.
		/// </summary>
		public StrongVsStats GetStrongVsStatsAndDeltas(List<IUnitSlot> slots, StrongVsStats oldStats) {
		
			StrongVsStats newStats = GetStrongVsStats(slots);
			newStats.deltas[0] = newStats.stats[0] - oldStats.stats[0];
			newStats.deltas[1] = newStats.stats[1] - oldStats.stats[1];
			newStats.deltas[2] = newStats.stats[2] - oldStats.stats[2];
			newStats.deltas[3] = newStats.stats[3] - oldStats.stats[3];
			newStats.stats[0] = oldStats.stats[0];
			newStats.stats[1] = oldStats.stats[1];
			newStats.stats[2] = oldStats.stats[2];
			newStats.stats[3] = oldStats.stats[3];
			return newStats;
		}

		/// <summary>
		/// Holds one multiplier per stat, all starting at the value passed in. Only DefenseMod,
		/// LethalDamageMod, StealthMod and MoveRateMod are read in this class.
		/// </summary>
		private struct UnitStatsModifier {
			public float DefenseMod;
			public float DisciplineMod;
			public float DisruptionMod;
			public float LethalDamageMod;
			public float NonLethalDamageMod;
			public float PanicMod;
			public float StealthMod;
			public float MoveRateMod;

			public UnitStatsModifier(float start) {
				this.DefenseMod = start;
				this.DisciplineMod = start;
				this.DisruptionMod = start;
				this.LethalDamageMod = start;
				this.NonLethalDamageMod = start;
				this.PanicMod = start;
				this.StealthMod = start;
				this.MoveRateMod = start;
			}
		}
	}
}
