/*
 * Maps each key of the JSON "levels" object to its ResourceLevelSpec. ResourceTile looks levels up
 * by their decimal string, so the keys must have that form.
 */
using System.Collections.Generic;

using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model.ResourceTiles
{
	public class ResourceTilesSpec
	{
		public Dictionary<string, ResourceLevelSpec> Levels;

		public ResourceTilesSpec(Dictionary<string, ResourceLevelSpec> levels)
		{
			Levels = levels;
		}

		public static ResourceTilesSpec FromJson(JsonNode json)
		{
			JsonNode levels = json["levels"];
			var dict = new Dictionary<string, ResourceLevelSpec>();

			foreach(string key in levels.keys)
				dict[key] = ResourceLevelSpec.FromJson(levels[key]);

			return new ResourceTilesSpec(dict);
		}
	}
}
