/*
 * Holds one side's battle result: user id, commander results keyed by commander number, outcome
 * and player level. FromJson leaves name, race and sigil null and Info unset. Update fills them in
 * later from kingdom info, so Name, Sigil and Info read before Update return null.
 */
using System.Collections.Generic;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.KingdomInfo;

namespace Belvevik.Kotr.Model
{
	namespace Battles
	{
		public class KingdomBattleResult
		{
			BattleOutcome _winStatus;

			private KingdomBattleResult(string name, string raceId, string userId, bool viewed, Dictionary<int, CommanderBattleResult> commanderResults, BattleOutcome winStatus, string sigil)
			{
				Name = name;
				RaceId = raceId;
				UserId = userId;
				Viewed = viewed;
				CommanderResults = commanderResults;
				_winStatus = winStatus;
				Sigil = sigil;
			}

			public string Name { get; protected set; }
			protected string RaceId { set; private get; }
			public string UserId { get; protected set; }
			protected bool Viewed { set; private get; }
			public int PlayerLevel { get; protected set; }
			public Dictionary<int, CommanderBattleResult> CommanderResults { get; protected set; }
			public KingdomInfo.KingdomInfo Info { get; protected set; }

			/// <summary>
			/// Maps the outcome enum to a label; values outside the three listed cases give
			/// UNKNOWN, while Result returns the raw enum.
			/// </summary>
			public string WinStatus
			{
				get
				{
					switch (_winStatus)
					{
						case BattleOutcome.WIN:
							return "WIN";
						case BattleOutcome.LOSE:
							return "LOSE";
						case BattleOutcome.SHIELDED:
							return "SHIELDED";
						default:
							return "UNKNOWN";
					}
				}
			}

			public BattleOutcome Result
			{
				get
				{
					return _winStatus;
				}
			}

			public string Sigil { get; protected set; }

			public static KingdomBattleResult FromJson(JsonNode json)
			{
				string name = null;
				string raceId = null;
				string userId = json["user_id"].str;
				bool viewed = json["viewed"].b;
				Dictionary<int, CommanderBattleResult> commanderResults = new Dictionary<int, CommanderBattleResult>();
				// Object keys are strings parsed with int.Parse, which throws on a non-numeric
				// key; two keys with the same number, such as 7 and 07, make Dictionary.Add throw.
				foreach (string k in json["commander_results"].keys)
				{
					commanderResults.Add(int.Parse(k), CommanderBattleResult.FromJson(json["commander_results"][k]));
				}
				BattleOutcome winStatus = (BattleOutcome)json["win_status"].i;
				string sigil = null;

				KingdomBattleResult result = new KingdomBattleResult(name, raceId, userId, viewed, commanderResults, winStatus, sigil);
				result.PlayerLevel = json["player_level"].i;
				return result;
			}

			public void Update(KingdomInfo.KingdomInfo info, string name, string raceId, string sigil)
			{
				Info = info;
				Name = name;
				RaceId = raceId;
				Sigil = sigil;
			}
		}
	}
}
