/*
 * Holds the resource amounts a scout reported for one district.
 */
namespace Belvevik.Kotr.Model.Scouting
{
	public class ScoutedResources
	{
		private ScoutedResources()
		{}

		public int Food { get; protected set; }

		public int Stone { get; protected set; }

		public int Timber { get; protected set; }

		public int Ore { get; protected set; }

		public int Silver { get; protected set; }

		public static ScoutedResources FromJson(JsonNode json)
		{
			// Unlike the kingdom resource JSON, this object names timber "timber" rather than
			// "wood"; all five fields are required.
			var resources = new ScoutedResources()
			{
				 Food   = json.GetField("food").i,
				 Stone  = json.GetField("stone").i,
				 Timber = json.GetField("timber").i,
				 Ore    = json.GetField("ore").i,
				 Silver = json.GetField("silver").i
			};

			return resources;
		}
	}
}
