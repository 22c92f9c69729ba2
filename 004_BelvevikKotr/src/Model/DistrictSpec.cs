/*
 * Parses a district spec from JSON into an upgrade parent map and a table of UpgradeSpec objects
 * keyed by upgrade id. The constructor is private, so instances come from FromJson. FromJson walks
 * upgrade_dag first and then upgrades. For each upgrade it turns the mods list into a
 * name-to-float map and the abilities list into UNIT_ strings, then hands everything to
 * UpgradeSpec.
 */
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model {

    public class DistrictSpec {

        private string _id;
        private string _name;

        protected string Id{ set{ _id = value; } }
        protected string Name{ set{ _name = value; } }
        /// <summary>
        /// Maps each upgrade name to the string stored for it under upgrade_dag, which FromJson
        /// treats as that upgrade's parent.
        /// </summary>
        public Dictionary<string, string> UpgradeDag{ get; protected set; }
        public Dictionary<string, UpgradeSpec> UpgradeSpecs{ get; protected set; }
        public int VirtualWorkers{ get; protected set; }

        DistrictSpec(
            string id,
            string name,
            Dictionary<string, string> upgradeDag,
            Dictionary<string, UpgradeSpec> upgradeSpecs,
            int virtualWorkers)
        {
            this.Id = id;
            this.Name = name;
            this.UpgradeDag = upgradeDag;
            this.UpgradeSpecs = upgradeSpecs;
            this.VirtualWorkers = virtualWorkers;
        }

        public static DistrictSpec FromJson(JsonNode json)
        {
            Dictionary<string, string> upgradeDag =
            new Dictionary<string, string>();
            Dictionary<string, UpgradeSpec> upgradeSpecs =
            new Dictionary<string, UpgradeSpec>();

            foreach (string upgradeName in json.GetField("upgrade_dag").keys)
            {
                JsonNode upgradeParent = json.GetField("upgrade_dag").GetField(upgradeName);
                upgradeDag.Add(upgradeName, upgradeParent.str);
            }

            foreach (string uId in json.GetField("upgrades").keys)
            {
                JsonNode upgrade = json.GetField("upgrades").GetField(uId);

                Dictionary<string, float> mods =
                new Dictionary<string, float>();
                // Null entries in mods are skipped. A repeated mod_id within one upgrade makes
                // Dictionary.Add throw ArgumentException, which aborts the whole spec parse.
                foreach (JsonNode modRaw in upgrade.GetField("mods").list)
                {
                    if (modRaw.type == JsonNode.Type.NULL)
                        continue;
                    mods.Add(modRaw.GetField("mod_id").str, (float)(modRaw.GetField("value").n));
                }

                List<String> unitsProduced =
                new List<String>();
                // Only integer entries count as produced units: ability 3 becomes "UNIT_3", and
                // entries of any other type are ignored.
                foreach (JsonNode unitTypeRaw in upgrade.GetField("abilities").list)
                {
                    if (unitTypeRaw.type != JsonNode.Type.INTEGER)
                        continue;
                    unitsProduced.Add("UNIT_" + unitTypeRaw.i);
                }

                // The dictionary key is the JSON object key uId, while the id field passed first
                // is a separate integer read from the upgrade body; all numeric fields are
                // narrowed to int.
                upgradeSpecs.Add(uId, new UpgradeSpec(
                            (int)upgrade.GetField("id").i,
                            (int)upgrade.GetField("duration").i,
                            (int)upgrade.GetField("wood_cost").i,
                            (int)upgrade.GetField("ore_cost").i,
                            (int)upgrade.GetField("stone_cost").i,
                            (int)upgrade.GetField("silver_cost").i,
                            upgrade.GetField("description").str,
                            mods,
                            unitsProduced));

            }

            return new DistrictSpec(
                json.GetField("id").str,
                json.GetField("name").str,
                upgradeDag,
                upgradeSpecs,
				(int)json.GetField("virtual_workers").i);
            
        }

    }
}
