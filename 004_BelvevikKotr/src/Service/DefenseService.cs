using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using UnityEngine;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Exceptions;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Service {
    /// <summary>
    /// Holds the defensive commander roster and wall stats from the model, and lets other code
    /// assign, remove and watch defending commanders.
    /// </summary>
    public class DefenseService : BaseService, IDefenseService, IModelService {

        private DefensesUpdated callback;

        public DefenseService(global::Belvevik.RoboPuppy.Context context) :
            base(context) {
        }

        public Defenses Defenses { get; private set; }

        private List<Commander> DefensiveCommanders { get; set; }

        private MilitaryService MilitaryService { get; set; }
        private CommanderService CommanderService { get; set; }

        /// <summary>
        /// Get attack and hp values for each district.
        /// </summary>
        /// <returns>Map of districtId to map of stats.</returns>
        public Dictionary<string, DistrictDefenseStats> GetDistrictsDefenceStats() {
            // The capacity comes from the commander list, but the loop adds one entry per
            // DistrictIndex value, so the dictionary may grow past it.
            Dictionary<string, DistrictDefenseStats> defences = new Dictionary<string, DistrictDefenseStats>(DefensiveCommanders.Count);
            // Assumes DistrictIndex values run 0..n-1 and that CommanderRoster has at least as
            // many slots, since slot i is read for district i.
            int districts = Enum.GetValues(typeof(DistrictIndex)).Length;
            for (int i = 0; i < districts; i++) {
                string did = ((DistrictIndex) i).ToString();
                DistrictDefenseStats stats = new DistrictDefenseStats();
                // base stats
                stats.hp = MilitaryService.GetWallHp(did);
                stats.attack = MilitaryService.GetWallAttack(did);

                // commander stats
                int cid = Defenses.CommanderRoster[i].CommanderId;
                // A CommanderId of 0 marks an empty slot, and the wall keeps only its base stats.
                if (cid != 0) { // have a commander in the district.
                    CommanderData cd = CommanderService.GetCommander(cid);
                    // Commander armour is added to wall hp, so a wall with 500 hp and a commander
                    // with 120 armour reports 620.
                    stats.hp += cd.CommanderStats.TotalArmour;
                    stats.attack += cd.CommanderStats.TotalAttack;
                }
                defences.Add(did, stats);
            }

            return defences;
        }
        
        public Dictionary<string, CommanderData> GetDefendingCommanders() {
            // Returns an empty map before Defenses is read, so this works before the first model
            // update has set the roster.
            if (DefensiveCommanders == null || DefensiveCommanders.Count == 0) {
                return new Dictionary<string, CommanderData>();
            }

            Dictionary<string, CommanderData> commanders = new Dictionary<string, CommanderData>(this.DefensiveCommanders.Count);
            for (int i = 0; i < Defenses.CommanderRoster.Count; i++) {
                int cid = Defenses.CommanderRoster[i].CommanderId;
                if (cid != 0) {
                    // Keys are DistrictIndex names from the roster slot position, so the same
                    // commander in two slots appears under both names.
                    commanders.Add(((DistrictIndex)i).ToString(), CommanderService.GetCommander(cid));
                }
            }

            return commanders;
        }


        public void RemoveCommander(int commanderId) {
            // Only dispatches the request; the roster here changes later, when a model update
            // arrives.
            DeactivateCommanderEvent evt = new DeactivateCommanderEvent(commanderId, true);
            this.Context.Dispatch(evt);
        }

        public void AssignCommander(int commanderId, string districtId) {
            ActivateCommanderEvent evt = new ActivateCommanderEvent(commanderId, ConvertDisrictIdToDistrictIndex(districtId), true);
            this.Context.Dispatch(evt);
        }

        /// <summary>
        /// Get the ID of the district the commander with the provided ID is defending
        /// </summary>
        /// <param name="commanderId">Commander ID to check</param>
        /// <returns>District ID, or null if the commander is not defending a district</returns>
        public string GetDefendingDistrictId(int commanderId) {
            // The roster position is the district index. FindIndex returns the first match, so
            // only one district is reported.
            int i = Defenses.CommanderRoster.FindIndex(slot => slot.CommanderId == commanderId);
            if (i == -1) {
                return null;
            }

            return Enum.GetName(typeof(DistrictIndex), (DistrictIndex)i);
        }

        private int ConvertDisrictIdToDistrictIndex(string districtId) {
            try {
                // Enum.Parse is case-sensitive here and also accepts numeric strings, so "0" maps
                // to index 0.
                DistrictIndex index = (DistrictIndex)Enum.Parse(typeof(DistrictIndex), districtId);
                return (int)index;
            } catch (ArgumentException) {
                // Turns the framework's parse failure into the game's own exception type for
                // unknown districts.
                throw new InvalidDistrictException(districtId);
            }
        }

        public void AddDefensesUpdateCallback(DefensesUpdated callback) {
            // Make sure we're not adding it multiple times
            this.callback -= callback;
            // Removing first means a callback added twice runs only once per change.
            this.callback += callback;
        }

        public void RemoveDefensesUpdateCallback(DefensesUpdated callback) {
            this.callback -= callback;
        }

        /// <summary>
        /// Skips partial models entirely, keeping the previous Defenses and commanders.
        /// </summary>
        public override void Update(KotrModel model) {
            if (model == null || model.Kingdom == null || model.Military == null) {
                return;
            }

            // Reference the old values so we can see if anything has changed
            Defenses oldDefenses = Defenses;
            List<Commander> oldDefensiveCommanders = DefensiveCommanders;

            // Set the new ones from the model
            DefensiveCommanders = model.Military.DefensiveCommanders;
            Defenses = model.Military.Defenses;

            // The sibling services are fetched on every update, before any notification, so the
            // stats methods can be used from the first update onwards.
            CommanderService = (CommanderService)global::Belvevik.Kotr.Context.KotrContext.Instance.Services.GetService(global::Belvevik.Kotr.Context.KotrContext.ServiceType.COMMANDER_SERVICE);
            MilitaryService = (MilitaryService)global::Belvevik.Kotr.Context.KotrContext.Instance.Services.GetService(global::Belvevik.Kotr.Context.KotrContext.ServiceType.MILITARY_SERVICE);

            // If the old ones were null this is the first update, and we should update regardless
            if (oldDefenses == null || oldDefensiveCommanders == null) {
                if (DefensiveCommanders != null || Defenses != null) {
                    NotifyModelChange();
                }
                return;
            }

            bool commandersChanged = false;
            if (DefensiveCommanders == null || oldDefensiveCommanders.Count != DefensiveCommanders.Count) {
                commandersChanged = true;
            } else {
                for (int i = 0; i < oldDefensiveCommanders.Count; i++) {
                    // Compares position by position, so the same commanders in a new order still
                    // count as a change.
                    if (!oldDefensiveCommanders[i].Equals(DefensiveCommanders[i])) {
                        commandersChanged = true;
                        break;
                    }
                }
            }

            // Defenses is compared by reference, so a new object with equal content still triggers
            // notification.
            if (oldDefenses != Defenses || commandersChanged) {
                NotifyModelChange();
            }
        }

        private void NotifyModelChange() {
            if (callback != null) {
                callback.Invoke();
            }
        }
    }
}
