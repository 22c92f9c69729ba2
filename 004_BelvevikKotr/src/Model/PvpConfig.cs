/*
 * Holds the PvP level band and its cap, read as integers from the level_band and level_band_cap
 * JSON fields.
 */
namespace Belvevik.Kotr.Model
{
    public class PvpConfig
    {
        public PvpConfig(int levelBand, int levelBandCap)
        {
            LevelBand = levelBand;
            LevelBandCap = levelBandCap;
        }

        public int LevelBand { get; protected set; }
        public int LevelBandCap { get; protected set; }

        public static PvpConfig FromJson(JsonNode json)
        {
            return new PvpConfig(json["level_band"].i,
                                 json["level_band_cap"].i);
        }
    }
}
