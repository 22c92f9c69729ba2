/*
 * Holds one tuning value, which FromJson reads as a float from the JSON field
 * "exp_purchase_threshold" and passes through the constructor unchanged.
 */
namespace Belvevik.Kotr.Model
{
    public class MilitaryConfig
    {
        public float ExpPurchaseThreshold { get; protected set; }

        public MilitaryConfig(float expPurchaseThreshold)
        {
            this.ExpPurchaseThreshold = expPurchaseThreshold;
        }

        public static MilitaryConfig FromJson(JsonNode json)
        {
            return new MilitaryConfig(json["exp_purchase_threshold"].f);
        }
    }
}
