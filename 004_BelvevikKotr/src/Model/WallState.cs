/*
 * Parses a player's wall level, online flag and troop count from JSON, and builds a map of such
 * states from a JSON object whose field names are player UIDs.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model {
	/*    
  Wall info for a player
*/
public class WallState {
    public WallState() {
    }

    public int Level { get; set; }
    public bool Online { get; set; }
    public int TroopCount { get; set; }
    
    public static WallState FromJson (JsonNode json)
    {
        WallState wallState = new WallState()
        {
            Online = json.GetField("online").b,
            Level = json.GetField("level").i,
            TroopCount = json.GetField("troop_count").i
        };

        return wallState;
    }

    /// <summary>
    /// Keys are UIDs.
    /// </summary>
    public static Dictionary<string, WallState> DictFromJson(JsonNode json)
    {
        var retval = new Dictionary<string, WallState>();
        // Anything other than a JSON object yields an empty dictionary rather than an error; a
        // repeated UID keeps the last state read.
        if (json.type == JsonNode.Type.OBJECT) {
            foreach (string uid in json.keys) {
                var x = uid;
                retval[x] = FromJson(json.GetField(uid));
            }
        }
        return retval;
    }
}
}
