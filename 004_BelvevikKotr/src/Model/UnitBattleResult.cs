/*
 * Holds the injured and surviving counts of one unit type after a battle; Total is their sum.
 */
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Model
{
	namespace Battles
	{
		public class UnitBattleResult
		{
			public UnitBattleResult(int unitId, int injured, int survived)
			{
				Injured = injured;
				Survived = survived;
				UnitId = unitId;
			}

			public int UnitId { get; protected set; }
			public int Injured { get; protected set; }
			public int Survived { get; protected set; }
			public int Total { get { return Injured + Survived; } }

			public static UnitBattleResult FromJson(JsonNode json)
			{
				// Counts are read through the n accessor and cast to int; for a fractional value
				// the cast truncates toward zero, e.g. 3.9 becomes 3.
				int injured = (int)json["injured"].n;
				int survived = (int)json["survived"].n;
				int unitId = json["unit_id"].i;
				UnitBattleResult res = new UnitBattleResult(unitId, injured, survived);
				return res;
			}
		}
	}
}
