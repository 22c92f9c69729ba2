/*
 * Decodes one battle log entry from a fixed-position JSON array of twelve values: battle id,
 * round, side, attacking and defending unit and amount, injuries, totals and two buffs.
 */
namespace Belvevik.Kotr.Model
{
	namespace Battles
	{
		public class BattleLogItem
		{
			private int attackBuff;
			private int hpBuff;

            private int AttackBuff
            {
                set { attackBuff = value; }
            }

            private int HpBuff
            {
                set { hpBuff = value; }
            }

			private BattleLogItem() { }

			public int BattleId { get; private set; }
			public int Round { get; private set; }
			public bool IsAttacker { get; private set; }
			public int AttackingUnit { get; private set; }
			public int AttackingAmount { get; private set; }
			public int DefendingUnit { get; private set; }
			public int DefendingAmount { get; private set; }
			public int InjuriesApplied { get; private set; }
			public int TotalAttack { get; private set; }
			public int TotalHp { get; private set; }

			public static BattleLogItem FromJson(JsonNode json)
			{
				BattleLogItem res = new BattleLogItem();
				// Positions are fixed, so an array with fewer than twelve elements makes the
				// ArrayList indexer throw ArgumentOutOfRangeException.
				System.Collections.ArrayList list = json.list;
				
				res.BattleId = ((JsonNode)list[0]).i;
				res.Round = ((JsonNode)list[1]).i;
				res.IsAttacker = ((JsonNode)list[2]).b;
				res.AttackingUnit = ((JsonNode)list[3]).i;
				res.AttackingAmount = ((JsonNode)list[4]).i;
				res.DefendingUnit = ((JsonNode)list[5]).i;
				res.DefendingAmount = ((JsonNode)list[6]).i;
				// Injuries arrive as a fractional number and are rounded half away from zero; e.g.
				// 2.5 becomes 3, 2.4 becomes 2 and -2.5 becomes -3.
				res.InjuriesApplied = (int)System.Math.Round(((JsonNode)list[7]).f, System.MidpointRounding.AwayFromZero);
				res.TotalAttack = ((JsonNode)list[8]).i;
				res.TotalHp = ((JsonNode)list[9]).i;
				// The two buff values go through setter-only properties into private fields and
				// are not exposed by any getter.
				res.AttackBuff = ((JsonNode)list[10]).i;
				res.HpBuff = ((JsonNode)list[11]).i;
				return res;
			}
		}
	}
}
