/*
 * Holds speedup cost factors read from JSON: spawn, equipment and healing costs as floats, a
 * whole-number silver healing cost per minute, and four upgrade tier costs, of which only tier 1
 * can be read publicly.
 */
namespace Belvevik.Kotr.Model
{
    public class SpeedupConfig
    {
        public SpeedupConfig (float spawnCost, float equipmentCost, float healingCost, int silverHealCost, float tier1UpgradeCost, float tier2UpgradeCost, float tier3UpgradeCost, float tier4UpgradeCost)
        {
            SpawnCost = spawnCost;
            EquipmentCost = equipmentCost;
            HealingCost = healingCost;
            SilverHealCost = silverHealCost;
            Tier1UpgradeCost = tier1UpgradeCost;
            Tier2UpgradeCost = tier2UpgradeCost;
            Tier3UpgradeCost = tier3UpgradeCost;
            Tier4UpgradeCost = tier4UpgradeCost;
        }

        public float Tier1UpgradeCost { get; protected set; }
        protected float Tier2UpgradeCost { set; get; }
        protected float Tier3UpgradeCost { set; get; }
        protected float Tier4UpgradeCost { set; get; }

        public float SpawnCost { get; protected set; }
        public float EquipmentCost { get; protected set; }
        public float HealingCost { get; protected set; }
        public int SilverHealCost { get; protected set; }

        public static SpeedupConfig FromJson(JsonNode json)
        {
            // The arguments are positional and mostly floats, so their order must match the
            // constructor's parameters exactly; swapping two float values still compiles but
            // silently stores the wrong cost.
            return new SpeedupConfig(
                json["spawn_cost"].f,
                json["equipment_cost"].f,
                json["healing_cost"].f,
                json["healing_silver_cost_per_min"].i,
                json["tier_1_upgrade_cost"].f,
                json["tier_2_upgrade_cost"].f,
                json["tier_3_upgrade_cost"].f,
                json["tier_4_upgrade_cost"].f
            );
        }
    }
}
