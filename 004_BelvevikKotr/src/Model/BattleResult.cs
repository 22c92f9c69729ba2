/*
 * Builds a battle report from a JSON object: both sides' kingdom results, spoils, targets, wall
 * levels and the round-by-round log, each decoded by its own FromJson. After the sides are parsed
 * it flags whether any attacker slot holds the slave wagon unit. OurResult and IsAttacker choose a
 * side by comparing the signed-in kingdom's user id with the defender's, so the global context's
 * model must be loaded before they are read.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
	namespace Battles
	{
		public class BattleResult
		{
			public const int SLAVE_WAGON_ID = 17;
			
			BType _battleType;
						
			protected bool HasSlaveWagon { set; private get; }

			private BattleResult(string id, CustomDateTime battleTimeServer, BType battleType, KingdomBattleResult defenderResult,
				KingdomBattleResult attackerResult, Spoils spoils, bool isPve)
			{
				Id = id;
				ServerBattleTime = battleTimeServer;
				_battleType = battleType;
				DefenderResult = defenderResult;
				AttackerResult = attackerResult;
				Spoils = spoils;
				IsPve = isPve;
			}

			public string Id { get; protected set; }
			public CustomDateTime ServerBattleTime { get; protected set; }

			/// <summary>
			/// Maps the stored enum to a fixed label; any value outside the three listed cases
			/// gives UNKNOWN.
			/// </summary>
			public string BattleType
			{
				get
				{
					switch (_battleType)
					{
						case BType.RAID:
							return "RAID";
						case BType.PVE:
							return "PVE";
						case BType.RESOURCE_TILE:
							return "RESOURCE_TILE";
						default:
							return "UNKNOWN";
					}
				}
			}

			public KingdomBattleResult DefenderResult { get; protected set; }
			public KingdomBattleResult AttackerResult { get; protected set; }
			public Spoils Spoils { get; protected set; }
			public List<string> Targets { get; protected set; }
			public List<int> WallLevels { get; protected set; }
			public bool IsPve { get; protected set; }
			public BattleLog BattleLog { get; protected set; }
			public bool IsCrossRealm { get; protected set; }
			
			/// <summary>
			/// Returns the attacker side for every user id other than the defender's, including one
			/// that matches neither side.
			/// </summary>
			public KingdomBattleResult OurResult
			{
				get
				{
					if (KotrContext.Instance.Model.Kingdom.UserId == DefenderResult.UserId)
					{
						return DefenderResult;
					}
					return AttackerResult;
				}
			}

			public bool IsAttacker
			{
				get
				{
					if (KotrContext.Instance.Model.Kingdom.UserId == DefenderResult.UserId)
					{
						return false;
					}
					return true;
				}
			}

			public static BattleResult FromJson(JsonNode json)
			{
				string id = json["_id"].str;
				CustomDateTime battleTimeServer = KotrContext.Instance.DateTimeFactory.Parse(json["battle_time"].str);

				// The integer is cast straight to the enum, so unlisted server numbers are kept as
				// they are and only show as UNKNOWN in BattleType.
				BType battleType = (BType)json["battle_type"].i;

				KingdomBattleResult defenderResult = KingdomBattleResult.FromJson(json["defender_result"]);
				KingdomBattleResult attackerResult = KingdomBattleResult.FromJson(json["attacker_result"]);

				Spoils spoils = Spoils.FromJson(json["spoils"]);
				bool isPve = battleType == BType.PVE;

				BattleResult result = new BattleResult(id, battleTimeServer, battleType, defenderResult, attackerResult, spoils, isPve);

				result.IsCrossRealm = json["cross_realm"].b;

                // Sets the flag once any attacker slot holds unit id 17; the break leaves only the
                // slot loop of the current commander.
                foreach (KeyValuePair<int, CommanderBattleResult> kvp in attackerResult.CommanderResults)
                {
                    foreach (UnitBattleResult itemResult in kvp.Value.Slots)
                    {
                        if (itemResult.UnitId == SLAVE_WAGON_ID)
                        {
                            result.HasSlaveWagon = true;
                            break;
                        }
                    }
                }

				List<string> targets = new List<string>();
				// Resource tile targets are numeric resource types turned into lowercase enum
				// names, and a number with no enum member keeps its digits because Enum.ToString
				// returns the number; other battle types keep target strings unchanged.
				if (battleType == BType.RESOURCE_TILE)
				{
					foreach (JsonNode target in json["targets"].list)
					{
						targets.Add(((ResourceTypes)target.i).ToString().ToLower());
					}
				}
				else
				{
					foreach (JsonNode target in json["targets"].list)
					{
						targets.Add(target.str);
					}
				}
				List<int> wallLevels = new List<int>();
				// Null wall entries are dropped, so positions in WallLevels need not match
				// positions in the JSON array.
				foreach (JsonNode wall in json["wall_levels"].list)
				{
					if (wall.type == JsonNode.Type.NULL)
					{
						continue;
					}
					wallLevels.Add(wall.i);
				}

				result.Targets = targets;
				result.WallLevels = wallLevels;
				result.BattleLog = BattleLog.FromJson(json["battle_log"]);
				return result;
			}
		}
	}
}
