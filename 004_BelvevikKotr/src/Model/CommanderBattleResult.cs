/*
 * Holds one commander's battle outcome: per-slot unit results, experience gained and commander
 * level, parsed from JSON.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	namespace Battles
	{
		public class CommanderBattleResult
		{
			public CommanderBattleResult(List<UnitBattleResult> slots, int expGained)
			{
				Slots = slots;
				ExpGained = expGained;
			}

			public List<UnitBattleResult> Slots { get; protected set; }
			public int CommanderLevel { get; protected set; }
			public int ExpGained { get; protected set; }
			
			public static CommanderBattleResult FromJson(JsonNode json)
			{
				List<UnitBattleResult> results = new List<UnitBattleResult>();
				foreach (JsonNode slot in json["unit_results"].list)
				{
					// Null slots are skipped, so Slots is compacted and its indices may not line
					// up with slot positions in the JSON.
					if (slot.type != JsonNode.Type.NULL)
					{
						results.Add(UnitBattleResult.FromJson(slot));
					}
				}

				CommanderBattleResult res = new CommanderBattleResult(results, json["exp_gained"].i);
				res.CommanderLevel = json["commander_level"].i;
				return res;
			}
		}
	}
}
