
/*
 * Describes who holds a resource tile, with their commander and army points, parsed from the same
 * JSON object as the tile.
 */
namespace Belvevik.Kotr.Model.ResourceTiles
{
	public class TileOccupier
	{
		private string _playerName;

		public TileOccupier (string userId, string playerName, int commanderId, int commanderLevel, int armyPoints, int maxArmyPoints)
		{
			this.UserId = userId;
			this.PlayerName = playerName;
			this.CommanderId = commanderId;
			this.CommanderLevel = commanderLevel;
			this.ArmyPoints = armyPoints;
			this.MaxArmyPoints = maxArmyPoints;
		}
		
		public string UserId { get; private set; }

		public string PlayerName
		{
			set { _playerName = value; }
		}

		public int CommanderId { get; set; }

		public int CommanderLevel { get; set; }

		public int ArmyPoints { get; set; }

		public int MaxArmyPoints { get; set; }

		public static TileOccupier FromJson(JsonNode json)
		{
			// "user_name" may be absent, which leaves the name null. The other fields are read
			// without such a check, including "user_id", whose null or empty value marks the tile
			// as unoccupied.
			JsonNode playerNameNode = json.GetNullableField("user_name");
			string playerName = null;
			if(playerNameNode != null)
			{
				playerName = playerNameNode.str;
			}
			
			string userId = json["user_id"].str;
			
			// "squad_ap" gives the maximum army points and "current_ap" the current ones.
			int maxArmyPoints = json.GetField("squad_ap").i;
			int armyPoints = json.GetField("current_ap").i;
			int commanderId = json["commander_id"].i;
			int commanderLevel = json.GetField("commander_lvl").i;

			return new TileOccupier(userId, playerName, commanderId, commanderLevel, armyPoints, maxArmyPoints);
		}
	}
}
