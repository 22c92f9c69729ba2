/*
 * Holds three integer alliance limits read from JSON. FromJson looks up alliance_limit,
 * alliance_name_limit and alliance_level_min without checking that they are present, so all three
 * keys are expected in the node.
 */
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Model
{
    public class AllianceConfig
    {
        public AllianceConfig()
        {
        }

        public int AllianceLimit { get; protected set; }

        public int AllianceNameLimit { get; protected set; }

        public int AllianceLevelMin { get; protected set; }

        public static AllianceConfig FromJson(JsonNode json)
        {
            return new AllianceConfig()
            {
                AllianceLimit = json["alliance_limit"].i,
                AllianceNameLimit = json["alliance_name_limit"].i,
                AllianceLevelMin = json["alliance_level_min"].i
            };
        }
    }
}
