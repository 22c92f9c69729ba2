/*
 * Builds the shrine level table from the "shrines" object: each numeric string key is parsed into
 * an integer dictionary key and mapped to a ShrineLevelSpec.
 */
using System.Collections.Generic;
using System;

namespace Belvevik.Kotr.Model.ShrineTiles
{
    public class ShrineTilesSpec
    {
        public Dictionary<int, ShrineLevelSpec> Levels;

        public ShrineTilesSpec(Dictionary<int, ShrineLevelSpec> levels)
        {
            this.Levels = levels;
        }

        public static ShrineTilesSpec FromJson(JsonNode json)
        {
            var shrines = json["shrines"];
            var levels = new Dictionary<int, ShrineLevelSpec>();

            foreach (var key in shrines.keys)
            {
                // Int32.Parse throws on a non-numeric key, and keys that parse to the same number,
                // such as "1" and "01", keep only the last one read.
                var intKey = System.Int32.Parse(((string)key).ToString());
                levels[intKey] = ShrineLevelSpec.FromJson(shrines[(string)key]);
            }

            return new ShrineTilesSpec(levels);
        }
    }
}
