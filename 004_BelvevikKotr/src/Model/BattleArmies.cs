/*
 * Holds an integer core value and a write-only string; FromJson takes the core from array element
 * 0 and always sets the string empty.
 */
namespace Belvevik.Kotr.Model
{
	namespace Battles
	{
		public class BattleArmies
		{
			public BattleArmies(int core, string aux)
			{
				Core = core;
				Aux = aux;
			}

			public int Core { get; protected set; }

			protected string Aux { set; private get; }

			public static BattleArmies FromJson(JsonNode json)
			{
				return new BattleArmies(((JsonNode)json.list[0]).i, "");
			}
		}
	}
}
