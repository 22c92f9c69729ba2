/*
 * Groups the log entries of one round number, starting with an empty list that BattleLog.FromJson
 * fills.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	namespace Battles
	{
		public class BattleRound
		{
			public BattleRound(int roundNumber)
			{
				RoundNumber = roundNumber;
				LogItems = new List<BattleLogItem>();
			}

			public int RoundNumber { get; private set; }
			public List<BattleLogItem> LogItems { get; private set; }
		}
	}
}
