/*
 * Holds an army's share for each unit class as whole percentages, plus an optional total size.
 */
using System;

namespace Belvevik.Kotr.Model.Scouting
{
	public class ArmyBreakdown
	{
		private ArmyBreakdown()
		{}

		public int Infantry { get; private set; }

		public int Cavalry { get; private set; }

		public int Ranged { get; private set; }

		public int Monster { get; private set; }

		public int MonsterHunter { get; private set; }

		public int ArmySize { get; private set; }

		public static ArmyBreakdown FromJson(JsonNode json)
		{
			var armyBreakdown = new ArmyBreakdown();

			// Fractions are scaled to percent and rounded with Math.Round's default
			// round-half-to-even rule, so 0.333 gives 33 and 0.125 gives 12. After rounding, the
			// five percentages need not add up to exactly 100.
			armyBreakdown.Infantry      = (int)Math.Round(json["infantry"].f * 100);
			armyBreakdown.Ranged        = (int)Math.Round(json["ranged"].f * 100);
			armyBreakdown.Cavalry       = (int)Math.Round(json["cavalry"].f * 100);
			armyBreakdown.Monster       = (int)Math.Round(json["monster"].f * 100);
			armyBreakdown.MonsterHunter = (int)Math.Round(json["hunter"].f * 100);
			// Without "army_size", ArmySize stays 0.
			if(json.HasField("army_size")) 
				armyBreakdown.ArmySize      = json["army_size"].i;

			return armyBreakdown;
		}
	}
}
