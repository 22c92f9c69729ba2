/*
 * Turns a JSON array of battle log entries into a map from battle id to rounds, where each round
 * collects the entries sharing its number. Null entries are skipped, and a battle or round is
 * created the first time its id or number appears.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	namespace Battles
	{
		public class BattleLog
		{
			public static int OUTER_BATTLE = 0;
			public static int INNER_BATTLE = 1;

			private BattleLog()
			{
				Battles = new Dictionary<int, List<BattleRound>>();
			}

			public Dictionary<int, List<BattleRound>> Battles { get; private set; }

			public static BattleLog FromJson(JsonNode json)
			{
				BattleLog res = new BattleLog();

				foreach (JsonNode item in json.list)
				{
					if (item.type == JsonNode.Type.NULL)
					{
						continue;
					}

					BattleLogItem newItem = BattleLogItem.FromJson(item);
					if (!res.Battles.ContainsKey(newItem.BattleId))
					{
						res.Battles.Add(newItem.BattleId, new List<BattleRound>());
					}

					List<BattleRound> rounds = res.Battles[newItem.BattleId];
					BattleRound round = null;
					// Rounds are found by linear search and appended when missing, so they keep
					// first-seen order rather than sorted order; e.g. entries for rounds 2, 1, 2
					// give rounds [2, 1] with two items in round 2.
					foreach (BattleRound r in rounds)
					{
						if (newItem.Round == r.RoundNumber)
						{
							round = r;
							break;
						}
					}

					if (round == null)
					{
						round = new BattleRound(newItem.Round);
						rounds.Add(round);
					}
					round.LogItems.Add(newItem);
				}
				return res;
			}
		}
	}
}
