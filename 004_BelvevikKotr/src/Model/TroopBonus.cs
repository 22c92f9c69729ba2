/*
 * Pairs a unit id with a float multiplier read from unit_id and multiplier; both can be set only
 * inside the class, which FromJson does.
 */
namespace Belvevik.Kotr.Model
{
    public class TroopBonus
    {
        public TroopBonus () {}

        public int UnitId { get; private set; }
        public float Multiplier { get; private set; }

        public static TroopBonus FromJson (JsonNode json)
        {
            return new TroopBonus () {
                UnitId = (int)json.GetField ("unit_id").i,
                Multiplier = (float)json.GetField ("multiplier").f
            };
        }
    }
}
