/*
 * Game-wide tuning values parsed from JSON: build speed, item rates, travel limits, speedup
 * pricing, watchtower ratios, wall stats, vault share, and alliance, PvP and shield settings.
 * FromJson reads every field and passes seventeen of them to the constructor by position. It then
 * sets the builder, recruiter and researcher limits, the cross-realm bonus, queue slot prices and
 * shield config on the new object. MinTravelTime, DistanceGoldCost and WallsAp are kept in private
 * fields behind write-only setters. TravelMetric scales unit speed in
 * CommanderData.TravelTimeMiliseconds, so a larger value gives shorter travel times.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    public class Config
    {
        private int _minTravelTime;
        private float _distanceGoldCost;
        private int _wallsAp;
        /// <summary>
        /// Arguments are positional, and several share a type, such as the two watchtower ratios
        /// and the wall ints. Swapping two in the FromJson call would still compile and mix up the
        /// values, so keep the order here and there in step.
        /// </summary>
        public Config(int msPerBuildPoint, float itemsPerHour, float travelMetric, int maxTravelDistance, SpeedupConfig speedupConfig, int minTravelTime, float watchTowerRadiusRatio0, float watchTowerRadiusRatio1, float distanceGoldCost, int paymentTimeLimit, int wallsAp, int wallsAttack, int wallsHp, float vaultPct, AllianceConfig allianceConfig, PvpConfig pvpConfig, int moveCooldown)
        {
            MsPerBuildPoint = msPerBuildPoint;
            ItemsPerHour = itemsPerHour;
            TravelMetric = travelMetric;
            MaxTravelDistance = maxTravelDistance;
            SpeedupConfig = speedupConfig;
            MinTravelTime = minTravelTime;
            WatchTowerRadiusRatio0 = watchTowerRadiusRatio0;
            WatchTowerRadiusRatio1 = watchTowerRadiusRatio1;
            DistanceGoldCost = distanceGoldCost;
            PaymentTimeLimit = paymentTimeLimit;
            WallsAp = wallsAp;
            WallsAttack = wallsAttack;
            WallsHp = wallsHp;
            VaultPct = vaultPct;
            AllianceConfig = allianceConfig;
            PvpConfig = pvpConfig;
            MoveCooldownMinutes = moveCooldown;
        }

        public int MsPerBuildPoint {
            get;
            protected set;
        }

        public float ItemsPerHour {
            get;
            protected set;
        }

        public float TravelMetric {
            get;
            protected set;
        }

        public int MaxTravelDistance {
            get;
            protected set;
        }

        protected int MinTravelTime {
            set { this._minTravelTime = value; }
        }

        public SpeedupConfig SpeedupConfig {
            get;
            protected set;
        }

        public float WatchTowerRadiusRatio0 {
            get;
            protected set;
        }

        public float WatchTowerRadiusRatio1 {
            get;
            protected set;
        }

        /// <summary>
        /// Set only by FromJson after construction, not by the constructor. A Config built directly
        /// keeps 0 for the three worker limits and CrossRealmAttackBonus, and null for
        /// QueueSlotCosts and ShieldConfig.
        /// </summary>
        public int MaxRecruiters {
            get;
            protected set;
        }

        public int MaxResearchers {
            get;
            protected set;
        }

        public int MaxBuilders {
            get;
            protected set;
        }

        /// <summary>
        /// Prices in the order of the queue_slot_pricing array.
        /// </summary>
        public List<int> QueueSlotCosts {
            get;
            protected set;
        }

        protected float DistanceGoldCost {
            set { this._distanceGoldCost = value; }
        }
		
		public int PaymentTimeLimit {
			get;
			protected set;
		}

        protected int WallsAp {
            set { this._wallsAp = value; }
        }

        public int WallsAttack
        {
            get;
            protected set;
        }

        public int WallsHp {
            get;
            protected set;
        }

        public float VaultPct {
            get;
            protected set;
		}
		
		public int MoveCooldownMinutes{
			get;
			protected set;
        }

        public AllianceConfig AllianceConfig
        {
            get;
            protected set;
        }
        
        public ShieldConfig ShieldConfig
        {
            get;
            protected set;
        }

        public float CrossRealmAttackBonus
        {
            get;
            protected set;
        }

        public PvpConfig PvpConfig
        {
            get;
            protected set;
        }

        public static Config FromJson(JsonNode json)
        {
            int msPerBuildPoint = json["ms_per_build_point"].i;
            float itemsPerHour = json["items_per_hour"].f;
            float travelMetric = json["travel_metric"].f;
            int maxTravelDistance = json["max_travel_distance"].i;
            SpeedupConfig speedupConfig = Belvevik.Kotr.Model.SpeedupConfig.FromJson(json["speedup_config"]);
            int minTravelTime = json["min_travel_time"].i;
            float wt0Ratio = json["watchtower_radius_ratio_0"].f;
            float wt1Ratio = json["watchtower_radius_ratio_1"].f;
            float distanceGoldCost = json["distance_gold_cost"].f;
			int timeLimit = json["payment_time_limit"].i;
            int wallsAp = json["walls_ap"].i;
            int wallsAttack = json["walls_attack"].i;
            int wallsHp = json["walls_hp"].i;
            float vaultPct = json["vault_pct"].f;
            AllianceConfig allianceConfig = Belvevik.Kotr.Model.AllianceConfig.FromJson(json["alliance_config"]);
            PvpConfig pv = Belvevik.Kotr.Model.PvpConfig.FromJson(json["pvp_config"]);
            int moveCooldown = json["move_cooldown"].i;
			// The constructor covers only part of the fields. The rest are assigned below through
			// the protected setters, which FromJson can reach because it is a member of Config.
			var config = new Config(msPerBuildPoint, itemsPerHour, travelMetric, maxTravelDistance, speedupConfig, minTravelTime, wt0Ratio, wt1Ratio, distanceGoldCost, timeLimit, wallsAp, wallsAttack, wallsHp, vaultPct, allianceConfig, pv, moveCooldown);
            // Get buildings slots / costs.
            config.MaxBuilders = json["max_builders"].i;
            config.MaxRecruiters = json["max_recruiters"].i;
            config.MaxResearchers = json["max_researchers"].i;
            config.CrossRealmAttackBonus = json["cross_realm_attack_bonus"].f;
            config.QueueSlotCosts = new List<int>();
            // Each entry is read as an int and appended, so the list keeps the JSON order and is
            // empty for an empty array.
            foreach (JsonNode cost in json["queue_slot_pricing"].list)
            {
                config.QueueSlotCosts.Add(cost.i);
            }
            config.ShieldConfig = Belvevik.Kotr.Model.ShieldConfig.FromJson(json["shield_config"]);
            return config;
        }
    }
}
