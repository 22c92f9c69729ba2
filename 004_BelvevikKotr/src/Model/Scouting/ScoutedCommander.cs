/*
 * Holds a commander seen by a scout, with its level, army size and ArmyBreakdown; it can only be
 * built through FromJson.
 */
namespace Belvevik.Kotr.Model.Scouting
{
	public class ScoutedCommander
	{
		private ScoutedCommander()
		{}

		public int Id { get; protected set; }

		public int Level { get; protected set; }

		public int ArmySize { get; protected set; }

		public ArmyBreakdown ArmyBreakdown { get; protected set; }

		public static ScoutedCommander FromJson(JsonNode json)
		{
			// The type name is qualified with Scouting so that it refers to the ArmyBreakdown
			// type, not the property of the same name.
			var commander = new ScoutedCommander()
			{
			     Id = json.GetField("commander_id").i,
			     Level = json.GetField("level").i,
				 ArmySize = json.GetField("army_size").i,
				 ArmyBreakdown = Scouting.ArmyBreakdown.FromJson(json["army_breakdown"])
			};

			return commander;
		}
	}
}
