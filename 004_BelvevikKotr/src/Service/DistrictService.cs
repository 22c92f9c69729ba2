/*
 * Answers questions about a kingdom's districts and their upgrade trees from the latest model
 * snapshot, and queues upgrade builds by dispatching events through the context. Update copies
 * references to the districts, static district specs, walls, config and pending task queue, and
 * every query reads those, so Update must run before any query. Each district spec holds an
 * UpgradeSpecs map from upgrade name to spec and an UpgradeDag map from upgrade name to its single
 * prerequisite, where a null prerequisite marks the root. Built state comes from the district's
 * completed upgrades and in-progress state from the task queue. Level chains are recognised by the
 * "_lvl_" part of an upgrade name.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Exceptions;

namespace Belvevik.Kotr.Service {
    public class DistrictService : BaseService, IDistrictService, IModelService {

        /// <summary>
        /// Pending tasks from the latest model; in-progress checks and active-upgrade lookups go
        /// through this queue rather than through the district data.
        /// </summary>
        private TaskQueue _taskQueue;

        public DistrictService(global::Belvevik.RoboPuppy.Context context) :
            base(context) {
        }

        /// <summary>
        /// Selects how GetUpgradeValue combines one modifier across completed upgrades: keep the
        /// largest value or sum them.
        /// </summary>
        private enum ModOps { max, add };

        public Districts Districts { get; private set; }

        /// <summary>
        /// Static specs keyed by district id; GetDistrictSpec returns null for ids missing here,
        /// while FindDistrictById looks in Districts instead and throws.
        /// </summary>
        private Dictionary<string, DistrictSpec> DistrictSpecs { get; set; }

        private SpeedupConfig SpeedupConfig {
            set { this.speedupConfig_ = value; }
        }
        private SpeedupConfig speedupConfig_;

        private float ItemsPerHour { get; set; }

        private static readonly string WATCHTOWER_UPGRADE_ID = "WATCHTOWER";
        private static readonly string WALL_PARTIAL_UPGRADE_ID = "WALL";

        /// <summary>
        /// Stored as a float from config and widened to double on return.
        /// </summary>
        public double GetItemsPerHour() {
            return ItemsPerHour;
        }

        /// <summary>
        /// Wall state per district id, replaced on each Update; IsWallOnline indexes it directly,
        /// so a district with no entry throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, WallState> Walls;
        #region ModelService implementation

        /// <summary>
        /// Replaces every cached reference with the new snapshot's; nothing is merged with the
        /// previous state, and the model's sub-objects are read without null checks.
        /// </summary>
        public override void Update(KotrModel model) {
            this.Districts = model.Districts;
            this.DistrictSpecs = model.StaticModel.DistrictSpecs;
            this.SpeedupConfig = model.StaticModel.Config.SpeedupConfig;
            this.ItemsPerHour = model.StaticModel.Config.ItemsPerHour;
            this.Walls = model.Military.Walls;
            this._taskQueue = model.PendingTasks;
        }

        #endregion

        #region IDistrictService implementation

        public void UpgradeDistrict(string districtId, string upgradeId) {
            // The build is queued by event on the builder queue using the numeric spec id;
            // GetUpgradeId throws ArgumentException first if the name is not in the district's
            // specs, so nothing is dispatched for an unknown upgrade.
            AsyncTaskEvent evt = new AsyncTaskEvent(Model.QueueData.QueueType.BUILDER, GetUpgradeId(districtId, upgradeId), districtId);
            this.Context.Dispatch(evt);
        }

        public int GetWorkerCount(string districtId) {
            return FindDistrictById(districtId).NumWorkers;
        }
        public Dictionary<string, int> GetWorkerCounts()
        {
            // Builds a fresh map on each call from district id to current worker count, so callers
            // may change it without touching the model.
            Dictionary<string, int> _return = new Dictionary<string, int>();
            foreach(var kv in Districts.DistrictDict)
            {
                _return[kv.Key] = kv.Value.NumWorkers;
            }

            return _return;
        }
        public Dictionary<string, int> GetWorkerCaps() {
            // Same shape as GetWorkerCounts, but holding each district's worker cap.
            Dictionary<string, int> _return = new Dictionary<string, int>();
            foreach (var kv in Districts.DistrictDict) {
                _return[kv.Key] = kv.Value.WorkerCap;
            }

            return _return;
        }
        public bool IsUpgrading(string districtId) {
            // Asks the task queue about the district as a whole, not about one particular upgrade.
            return _taskQueue.IsUpgrading(districtId);
        }

        public bool IsUpgrading(string districtId, string upgradeId) {
            // An upgrade counts as in progress when the queue holds a task for its numeric id; the
            // name is mapped to that id first, which throws for an unknown name.
            return (_taskQueue.GetUpgradeTask(GetUpgradeId(districtId, upgradeId)) != null);
        }

        public IUpgradeQuery GetUpgrade(string districtId, string upgradeId) {
            // The spec lookup throws InvalidDistrictException or InvalidUpgradeException before
            // any query object is made.
            UpgradeSpec spec = GetUpgradeSpec(districtId, upgradeId);
            return new UpgradeQuery(upgradeId, spec);
        }
        
        /// <summary>
        /// Get a complete list of upgrade IDs that are unlocked and can be purchased.
        /// </summary>
        /// <param name="districtId">District to check</param>
        /// <returns>List of unlocked upgrade IDs</returns>
        public List<string> GetUnlockedUpgrades(string districtId) {
            Dictionary<string, UpgradeSpec> upgrades = FindDistrictById(districtId).DistrictSpec.UpgradeSpecs;
            List<string> unlocked = new List<string>(upgrades.Count);
            foreach (var upgrade in upgrades) {
                // An upgrade is offered only when its prerequisite is built or it has none, it is
                // not built already, and no task for it is pending; e.g. with A built and B
                // needing A, B is listed unless B is built or queued.
                if (UpgradePrereqsMet(districtId, upgrade.Key) &&
                        (!HasUpgrade(districtId, upgrade.Key)) &&
                        (!IsUpgrading(districtId, upgrade.Key))) {
                    unlocked.Add(upgrade.Key);
                }
            }
            return unlocked;
        }
        
        public List<string> GetLockedUpgrades(string districtId) {
            Dictionary<string, UpgradeSpec> upgrades = FindDistrictById(districtId).DistrictSpec.UpgradeSpecs;
            List<string> locked = new List<string>(upgrades.Count);
            foreach (var upgrade in upgrades) {
                // Locked means only that the prerequisite is not yet built; build and queue state
                // are not checked here, so the locked and unlocked lists together need not cover
                // every upgrade.
                if (!UpgradePrereqsMet(districtId, upgrade.Key)) {
                    locked.Add(upgrade.Key);
                }
            }
            return locked;
        }

        /// <summary>
        /// Get a complete list of built upgrades
        /// </summary>
        /// <param name="districtId">District to check</param>
        /// <returns>List of built upgrade IDs</returns>
        public List<string> GetBuiltUpgrades(string districtId, bool includeBase = true) {
            Dictionary<string, UpgradeSpec> upgrades = FindDistrictById(districtId).DistrictSpec.UpgradeSpecs;
            List<string> locked = new List<string>(upgrades.Count);
            foreach (var upgrade in upgrades) {
                // With includeBase false, upgrades with no prerequisite, such as the root or a
                // spec absent from the DAG, are skipped before the built check.
                if (includeBase || GetUpgradePrereq(districtId, upgrade.Key) != null) {
                    if (HasUpgrade(districtId, upgrade.Key)) {
                        locked.Add(upgrade.Key);
                    }
                }
            }
            return locked;
        }

        /// <summary>
        /// Get a list of the upgrades that ar currently damaged and need to be repaired.
        /// </summary>
        /// <param name="districtId">The name of the district to gather the upgrades from.</param>
        /// <returns>Returns a list of upgrades that need to be repaired.</returns>
        public List<string> GetDamagedUpgrades(string districtId) {
            return FindDistrictById(districtId).DamagedUpgrades;
        }

        #region Upgrade Tree Methods

        /// <summary>
        /// Reccursively adds all leaf nodes to a card-list.  
        /// </summary>
        /// <param name="did">The district Id</param>
        /// <param name="id">The current node</param>
        /// <param name="cards">The list the nods should be placed in</param>
        private void CountCards(string did, string id, ref List<UpgradeQuery> cards, bool includeLevels) {
            // Walks depth-first and adds each child after its own descendants, so deeper cards
            // come first; e.g. a chain A to B to C called on A yields [C, B]. With includeLevels
            // false, ids containing "_lvl" are left out but their children are still visited.
            var temp = GetUpgradeLeaves(did, id);
            foreach (var card in temp) {
                CountCards(did, card.Id, ref cards, includeLevels);
                if (!card.Id.Contains("_lvl") || includeLevels) {
                    cards.Add(card);
                }
            }
        }

        /// <summary>
        /// Returns the upgrade tree of a district as one card list per branch of the root.
        /// </summary>
        /// <param name="districtId">The district id to return the tree from</param>
        /// <returns>A list of card lists, each starting with the root upgrade</returns>
        public List<List<UpgradeQuery>> GetUpgradeTree(string districtId) {
            List<List<UpgradeQuery>> cardLists = new List<List<UpgradeQuery>>();
            var root = GetUpgradeRoot(districtId);

            // Each direct child of the root starts one branch list.
            var temp = GetUpgradeLeaves(districtId, root.Id);

            for (int i = 0; i < temp.Count; i++) {
                List<UpgradeQuery> list = new List<UpgradeQuery>();
                CountCards(districtId, temp[i].Id, ref list, true);
                // Traced: root R with child A and chain A to B to C gives [C, B] from CountCards,
                // [B, C] after Reverse, then [R, A, B, C] once A and R are put in front.
                list.Reverse();

                // The branch head is inserted directly, so it appears even when its id is a level
                // id.
                list.Insert(0, temp[i]);
                list.Insert(0, root);
                cardLists.Add(list);
            }

            return cardLists;
        }

        /// <summary>
        /// Same branch layout as GetUpgradeTree, but level ids below the branch head are left out
        /// by CountCards.
        /// </summary>
        public List<List<UpgradeQuery>> GetDisplayTree(string districtId) {
            List<List<UpgradeQuery>> cardLists = new List<List<UpgradeQuery>>();
            var root = GetUpgradeRoot(districtId);

            var temp = GetUpgradeLeaves(districtId, root.Id);

            for (int i = 0; i < temp.Count; i++) {
                List<UpgradeQuery> list = new List<UpgradeQuery>();
                CountCards(districtId, temp[i].Id, ref list, false);
                list.Reverse();

                list.Insert(0, temp[i]);
                list.Insert(0, root);
                cardLists.Add(list);
            }

            return cardLists;
        }

        /// <summary>
        /// Builds the subtree recursively in DAG order; each child's flags come from rebuilding the
        /// district's full built and unlocked lists, so the cost grows with the tree size times the
        /// number of specs.
        /// </summary>
        private void AddChildren(string did, ref TreeNode node, bool includeLevels) {
            var temp = GetUpgradeLeaves(did, node.ID);

            foreach (var t in temp) {
                TreeNode newNode = new TreeNode(t.Id);
                newNode.IsBluilt = GetBuiltUpgrades(did, true).Contains(t.Id);
                newNode.IsAvailable = GetUnlockedUpgrades(did).Contains(t.Id);
                node.Add(newNode);
                AddChildren(did, ref newNode, includeLevels);
            }
        }

        /// <summary>
        /// Returns a node tree rooted at the district's upgrade root with built and available flags
        /// on every node; level ids stay in the tree as ordinary nodes.
        /// </summary>
        public TreeNode GetTree(string districtId) {
            var root = GetUpgradeRoot(districtId);

            TreeNode node = new TreeNode(root.Id);
            node.IsBluilt = GetBuiltUpgrades(districtId, true).Contains(root.Id);
            node.IsAvailable = GetUnlockedUpgrades(districtId).Contains(root.Id);
            AddChildren(districtId, ref node, false);

            return node;
        }
        /// <summary>
        /// The root is the first DAG entry, in dictionary enumeration order, whose prerequisite is
        /// null; null is returned when there is none.
        /// </summary>
        private UpgradeQuery GetUpgradeRoot(string districtId) {
            var district = FindDistrictById(districtId);
            var upgradeDag = district.DistrictSpec.UpgradeDag;
            foreach (var upgrade in upgradeDag) {
                if (upgrade.Value == null) {
                    return new UpgradeQuery(upgrade.Key, district.DistrictSpec.UpgradeSpecs[upgrade.Key]);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the direct children of upgradeId: every DAG entry whose prerequisite equals it,
        /// wrapped with its spec; each such child must also exist in UpgradeSpecs or the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        private List<UpgradeQuery> GetUpgradeLeaves(string districtId, string upgradeId) {
            var district = FindDistrictById(districtId);
            List<UpgradeQuery> ret = new List<UpgradeQuery>();
            var upgradeDag = district.DistrictSpec.UpgradeDag;
            foreach (var upgrade in upgradeDag) {
                if (upgrade.Value == upgradeId) {
                    ret.Add(new UpgradeQuery(upgrade.Key, district.DistrictSpec.UpgradeSpecs[upgrade.Key]));
                }
            }
            return ret;
        }

        #endregion
        public bool IsProducer(string districtId) {
            return FindDistrictById(districtId).Type == District.CONTINUOUS_PRODUCER;
        }

        public bool UpgradePrereqsMet(string districtId, string upgradeId) {
            District district = FindDistrictById(districtId);
            // True when the prerequisite is in the completed list or is null; GetUpgradePrereq
            // throws for an unknown district or upgrade.
            return (district.CompletedUpgrades.Contains(GetUpgradePrereq(districtId, upgradeId))) || GetUpgradePrereq(districtId, upgradeId) == null;
        }

        public string GetUpgradePrereq(string districtId, string upgradeId) {
            DistrictSpec district = GetDistrictSpec(districtId);
            if (district != null) {
                // Three outcomes: a DAG entry gives its prerequisite (null for the root), a spec
                // with no DAG entry counts as having none, and an id in neither throws
                // InvalidUpgradeException.
                if (district.UpgradeDag.ContainsKey(upgradeId)) {
                    return district.UpgradeDag[upgradeId];
                } else if (district.UpgradeSpecs.ContainsKey(upgradeId)) {
                    return null;
                } else {
                    throw new InvalidUpgradeException(upgradeId);
                }
            } else {
                throw new InvalidDistrictException(districtId);
            }
        }

        public bool HasUpgrade(string districtId, string upgradeId) {
            return FindDistrictById(districtId).HasUpgrade(upgradeId);
        }

        /// <summary>
        /// Largest nonzero value of the modifier among completed upgrades, or 0 when none of them
        /// has it.
        /// </summary>
        public float GetUpgradeValueMax(string districtId, string modifierId) {
            return GetUpgradeValue(districtId, modifierId, ModOps.max);
        }

        public Dictionary<string, float> GetUpgradeMods(string districtId, string upgradeId) {
            UpgradeSpec upgrade = GetUpgradeSpec(districtId, upgradeId);
            return upgrade.Mods;
        }

        public string GetDistrictIdFromUpgradeId(string upgradeId) {
            Dictionary<string, District> districts = Districts.DistrictDict;
            // Districts are searched in enumeration order and the first whose specs hold the
            // upgrade wins; null means no district defines it.
            foreach (KeyValuePair<string, District> distPair in districts) {
                if (distPair.Value.DistrictSpec.UpgradeSpecs.ContainsKey(upgradeId)) {
                    return distPair.Key;
                }
            }
            return null;
        }

        public List<string> GetUpgradeAbilities(string districtId, string upgradeId) {
            UpgradeSpec spec = GetUpgradeSpec(districtId, upgradeId);
            return spec.Abilities;
        }

        /// <summary>
        /// Method that returns a string array of the active upgrades when given a district id.
        /// </summary>
        /// <param name="districtId">The id of the district to check</param>
        /// <returns>An array of strings containing all the active upgrades.</returns>
        public List<string> GetActiveUpgradeIds(string districtId) {
            // Capacity 3 is only a starting size, and the list grows with the number of pending
            // tasks; GetUpgradeName throws ArgumentException when a task's item id matches no
            // spec.
            List<string> list = new List<string>(3);
            foreach (PendingTask task in _taskQueue.GetDistrictUpgrades(districtId)) {
                // The subworkers use the id of the upgrade rather than its name
                list.Add(GetUpgradeName(districtId, task.ItemId));
            }
            return list;
        }

        public string GetUpgradeName(string districtId, int id) {
            // Linear scan of the district's specs for the matching numeric id.
            foreach (KeyValuePair<string,UpgradeSpec> pair in GetDistrictSpec(districtId).UpgradeSpecs) {
                if (pair.Value.Id == id)
                    return pair.Key;
            }

            throw new ArgumentException("Invalid upgrade ID");

        }

        /// <summary>
        /// Inverse of GetUpgradeName: maps a name to the numeric id that queue tasks and events
        /// use, throwing ArgumentException for an unknown name.
        /// </summary>
        private int GetUpgradeId(string districtId, string name) {
            foreach (KeyValuePair<string, UpgradeSpec> pair in GetDistrictSpec(districtId).UpgradeSpecs) {
                if (pair.Key == name)
                    return pair.Value.Id;
            }

            throw new ArgumentException("Invalid upgrade ID");
        }

        public List<PendingTask> GetActiveUpgrades(string districtId) {
            return _taskQueue.GetDistrictUpgrades(districtId);
        }

        public PendingTask GetActiveUpgrade(string districtId, string upgradeId) {
            return _taskQueue.GetUpgradeTask(GetUpgradeId(districtId, upgradeId));
        }

        #region Upgrade Level Methods
        /// <summary>
        /// Gets the number of possible upgrade levels including previously build ones.
        /// </summary>
        /// <param name="districtId">District to check</param>
        /// <returns>Number of upgrades defined for the district</returns>
        public int GetUpgradeCount(string districtId) {
            // Counts every spec in the district, built or not, including each level entry.
            return FindDistrictById(districtId).DistrictSpec.UpgradeSpecs.Count;
        }

        public bool IsUpgradeLevel(string districtId, string upgradeId) {
            // Purely a naming test: any id containing "_lvl_" is treated as a level.
            return upgradeId.Contains("_lvl_");
        }

        public string GetParentId(string districtId, string upgradeId) {
            // Text before the first "_lvl_", e.g. "FARM_lvl_2" gives "FARM"; an id without it is
            // returned whole.
            return upgradeId.Split(new string[] {"_lvl_"}, StringSplitOptions.None)[0];
        }

        public int GetLevelCount(string districtId, string upgradeId) {
            return GetLevels(districtId, upgradeId).Count;
        }

        public List<IUpgradeQuery> GetLevels(string districtId, string upgradeId) {
            // The given upgrade is always included, and the loop below does not add it a second
            // time.
            List<IUpgradeQuery> colection = new List<IUpgradeQuery>() { GetUpgrade(districtId, upgradeId) };

            DistrictSpec district = GetDistrictSpec(districtId);
            if (district != null) {
                // Siblings are found among DAG keys only, by the parent prefix plus "_lvl_"; e.g.
                // for "FARM_lvl_2" with keys FARM_lvl_1 and FARM_lvl_3 the result holds all three.
                foreach (string key in district.UpgradeDag.Keys) {
                    if (key.StartsWith(GetParentId(districtId, upgradeId) + "_lvl_") && key != upgradeId) {
                        colection.Add(GetUpgrade(districtId, key));
                    }
                }
            }
            // Ordered by string comparison of Id; GetLatestUpgradableLevel relies on this order
            // when it picks the first unbuilt level.
            colection.Sort((q1, q2) => { return q1.Id.CompareTo(q2.Id); });
            return colection;
        }


        /// <summary>
        /// Determines the level of an upgrade by counting the built upgrades that start with its parent ID.
        /// </summary>
        /// <param name="districtId">District ID to get information from.</param>
        /// <param name="upgradeId">The upgrade ID. This can be the level</param>
        public int GetCurrentLevel(string districtId, string upgradeId) {
            DistrictSpec district = GetDistrictSpec(districtId);
            int retVal = 0;
            if (district != null) {
                foreach (string key in district.UpgradeDag.Keys) {
                    // Counts built DAG keys that start with the parent id without requiring
                    // "_lvl_", so the parent itself counts when it is a built DAG key; e.g. FARM
                    // and FARM_lvl_1 built but FARM_lvl_2 not gives 2, and an unknown district
                    // gives 0.
                    if (key.StartsWith(GetParentId(districtId, upgradeId))) {
                        if (HasUpgrade(districtId, key))
                            retVal++;
                    }
                }
            }

            return retVal;
        }

        public string GetRootLevelId(string upgradeId) {
            // The district is found by scanning for the upgrade, then the id is cut at the first
            // "_lvl_"; GetUpgrade throws if the upgrade is unknown in that district.
            string districtId = GetDistrictIdFromUpgradeId(upgradeId);
            return GetUpgrade(districtId, upgradeId).Id.Split(new string[] { "_lvl_" }, StringSplitOptions.None)[0];
        }

        public IUpgradeQuery GetLatestUpgradableLevel(string districtId, string upgradeId) {
            // Walks the levels in sorted order and returns the first one not built; when all are
            // built it falls back to the last level, rebuilding the list to get it.
            foreach (IUpgradeQuery level in GetLevels(districtId, upgradeId)) {
                if (!HasUpgrade(districtId, level.Id)) {
                    return level;
                }
            }
            return GetLevels(districtId, upgradeId)[GetLevels(districtId, upgradeId).Count-1];
        }

        #endregion

        #region Walls and Watchtower

        public bool IsWallOnline(string districtId) {
            return Walls[districtId].Online;
        }

        public int GetCivicWorkerEfficiency() {
            // The CIVIC district's largest worker efficiency fraction as a whole percent, e.g.
            // 0.15 becomes 15; Math.Round uses round-half-to-even, so 12.5 becomes 12.
            return (int)Math.Round(GetUpgradeValueMax("CIVIC", "global_worker_efficiency_pct") * 100f);
        }

        public bool IsWallUpgrade(string upgradeId) {
            // Case-insensitive substring test, so any id containing "wall" in any case matches,
            // e.g. "east_wall_lvl_2".
            return upgradeId.ToUpper().Contains(WALL_PARTIAL_UPGRADE_ID);
        }

        public bool IsWatchtowerUpgrade(string upgradeId) {
            // Whole-id match ignoring case, unlike the substring test used for walls.
            return upgradeId.ToUpper().Equals(WATCHTOWER_UPGRADE_ID);
        }
        #endregion

        #endregion

        /// <summary>
        /// Folds one modifier over every completed upgrade of the district, skipping zeros; in max
        /// mode the running value starts at 0, so mods 0.1 and 0.25 give 0.25 in max mode and 0.35
        /// in add mode, and negative values never lower a max result. Each completed id must have a
        /// spec in the district's specs.
        /// </summary>
        private float GetUpgradeValue(string districtId, string modifierId, ModOps op) {
            float val = 0;
            foreach (string id in FindDistrictById(districtId).CompletedUpgrades) {
                UpgradeSpec upgrade = GetDistrictSpec(districtId).UpgradeSpecs[id];
                float mod = upgrade.GetMod(modifierId);
                if (mod != 0) {
                    switch (op) {
                        case ModOps.max:
                            val = Math.Max(val, mod);
                            break;
                        case ModOps.add:
                            val += mod;
                            break;
                    }
                }
            }
            return val;
        }

        private UpgradeSpec GetUpgradeSpec(string districtId, string upgradeId) {
            DistrictSpec district = GetDistrictSpec(districtId);
            if (district != null) {
                // Unlike GetDistrictSpec, this reports both an unknown district and an unknown
                // upgrade with typed exceptions.
                if (district.UpgradeSpecs.ContainsKey(upgradeId)) {
                    return district.UpgradeSpecs[upgradeId];
                } else {
                    throw new InvalidUpgradeException(upgradeId);
                }
            } else {
                throw new InvalidDistrictException(districtId);
            }
        }

        /// <summary>
        /// Returns null rather than throwing, so GetUpgradeSpec and GetUpgradePrereq check for null
        /// and raise InvalidDistrictException themselves.
        /// </summary>
        private DistrictSpec GetDistrictSpec(string districtId) {
            if (DistrictSpecs.ContainsKey(districtId)) {
                return DistrictSpecs[districtId];
            } else {
                return null;
            }
        }

        /// <summary>
        /// Checks run in order: a null id, a model with no district map, then an id absent from the
        /// map, and each case raises a different exception.
        /// </summary>
        private District FindDistrictById(string districtId) {
            if (districtId == null)
                throw new ArgumentNullException("districtId must be specified when trying to find a district by ID!");

            Dictionary<string, District> districts = Districts.DistrictDict;

            if (districts == null)
                throw new InvalidOperationException("The model has not been populated with district information yet.");

            if (!districts.ContainsKey(districtId)) {
                throw new InvalidDistrictException(districtId);
            }
            return districts[districtId];
        }
    }
}
