/*
 * Holds one district's scouted resources, commander and wall level.
 */
namespace Belvevik.Kotr.Model.Scouting
{
	public class ScoutedDistrict
	{
		public ScoutedDistrict()
		{
		}

		public ScoutedResources Resources { get; protected set; }

		public ScoutedCommander Commander { get; protected set; }

		public int WallLevel { get; protected set; }

		public static ScoutedDistrict FromJson(JsonNode json)
		{
			// The "commander" key must be present. When its value is JSON null, Commander is null,
			// so callers must check it before use.
			var district = new ScoutedDistrict()
			{
				Resources = ScoutedResources.FromJson(json.GetField("resources")),
				Commander = (json["commander"].type != JsonNode.Type.NULL) ? ScoutedCommander.FromJson(json.GetField("commander")) : null,
				WallLevel = json.GetField("wall_level").i,
			};

			return district;
		}
	}
}
