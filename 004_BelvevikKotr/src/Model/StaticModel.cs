/*
 * Parses the root game-data JSON into one bundle of specs and configs whose setters are not
 * public. Each section is handed to its own FromJson, and race, district and objective specs
 * become dictionaries keyed by the JSON object's keys. Most sections are required. market_config
 * falls back to a default MarketConfig with a logged warning, and objective_spec falls back to an
 * empty dictionary. PveBreakdown is not a constructor parameter, so FromJson fills it after
 * construction, and a StaticModel made through the constructor alone leaves it null.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Model.Scouting;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Model
{
    public class StaticModel
    {
        public StaticModel(WorkerSpec workerSpec, Dictionary<string, RaceSpec> raceSpecs, Dictionary<string, DistrictSpec> districtSpecs, Config config, 
            MilitaryConfig militaryConfig, ResourceTilesSpec resourceTileSpec, ShrineTilesSpec shrineTileSpec, ScoutConfig scoutConfig,
			MapDataConfig mapDataConfig, MarketConfig marketConfig, Dictionary<string, ObjectiveSpec> objectiveSpecs)
        {
            WorkerSpec = workerSpec;
            RaceSpecs = raceSpecs;
            DistrictSpecs = districtSpecs;
            Config = config;
            MilitaryConfig = militaryConfig;
            ResourceTilesSpec = resourceTileSpec;
            ShrineTilesSpec = shrineTileSpec;
            ScoutConfig = scoutConfig;
            MapDataConfig = mapDataConfig;
			MarketConfig = marketConfig;
            ObjectiveSpecs = objectiveSpecs;
        }

        public WorkerSpec WorkerSpec { get; protected set; }
        public Dictionary<string, RaceSpec> RaceSpecs { get; protected set; }
        public Dictionary<string, DistrictSpec> DistrictSpecs { get; protected set; }
        public Config Config { get; protected set; }
        public MilitaryConfig MilitaryConfig { get; protected set; }
        public MarketConfig MarketConfig { get; protected set; }
        public ResourceTilesSpec ResourceTilesSpec { get; protected set; }
        public ShrineTilesSpec ShrineTilesSpec { get; protected set; }
        public ScoutConfig ScoutConfig { get; protected set; }
        public MapDataConfig MapDataConfig { get; protected set; }
        public List<ArmyBreakdown> PveBreakdown { get; protected set; }
        public Dictionary<string, ObjectiveSpec> ObjectiveSpecs { get; protected set; }

        /// <summary>
        /// Throws KeyNotFoundException when race_specs had no "TRINITY" entry; UnitComparer reads
        /// the same entry directly.
        /// </summary>
        public RaceSpec GetTrinitySpec()
        {
            return RaceSpecs["TRINITY"];
        }

        public static StaticModel FromJson (JsonNode json)
        {
            var workerSpec = WorkerSpec.FromJson(json["worker_spec"]);
            var raceSpec = new Dictionary<string, RaceSpec>();
            JsonNode races = json["race_specs"];
            foreach(string key in races.keys)
            {
                raceSpec[key] = RaceSpec.FromJson(races[key]);
            }

            var districtSpec = new Dictionary<string, DistrictSpec>();
            JsonNode districts = json["district_specs"];
            foreach(string key in districts.keys)
            {
                districtSpec[key] = DistrictSpec.FromJson(districts[key]);
            }

            var resourceTileSpec = ResourceTilesSpec.FromJson(json["resource_tiles_spec"]);
            var shrineTileSpec = ShrineTilesSpec.FromJson(json["shrine_tiles_spec"]);
            var scoutConfig = ScoutConfig.FromJson(json["scout_config"]);
            var mapDataConfig = MapDataConfig.FromJson(json["map_data"]);

			MarketConfig marketConfig = null;

			// market_config may be absent; the default keeps MarketConfig non-null for callers,
			// and the warning goes to the UI log.
			if (json.HasField("market_config")) 
			{
                marketConfig = Model.MarketConfig.FromJson (json ["market_config"]);
			}
			else 
			{
				marketConfig = new MarketConfig ();
				Logger.LogUi (
					LogLevel.WARN, 
					string.Format("StaticModel.FromJson JSON does not contain market_config")
					);

            }

            var objectiveSpecs = new Dictionary<string,ObjectiveSpec>();
            // Without objective_spec the dictionary stays empty rather than null.
            if (json.HasField("objective_spec")) {
                JsonNode objectives = json["objective_spec"];
                foreach(string key in objectives.keys)
                {
                    objectiveSpecs[key] = ObjectiveSpec.FromJson(objectives[key]);
                }
            }
            // Config and MilitaryConfig are parsed inline here, so a failure in either of them
            // appears only after every earlier section has been parsed.
            var staticModel = new StaticModel(workerSpec, raceSpec, districtSpec, Config.FromJson (json["config"]), 
                                              MilitaryConfig.FromJson (json["military_config"]), resourceTileSpec, shrineTileSpec, scoutConfig, mapDataConfig, marketConfig, objectiveSpecs);

            List<ArmyBreakdown> pveBreakdown = new List<ArmyBreakdown>();
            // Each pve_breakdown entry becomes one ArmyBreakdown, kept in the order of the JSON
            // list.
            foreach(JsonNode pveChance in json.GetField("pve_breakdown").list)
            {
                pveBreakdown.Add(ArmyBreakdown.FromJson(pveChance));
            }

            staticModel.PveBreakdown = pveBreakdown;

            return staticModel;
        }
    }
}
