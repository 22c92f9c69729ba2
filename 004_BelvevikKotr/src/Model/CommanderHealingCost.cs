/*
 * Holds the food, wood, silver and ore amounts and the time for healing a commander. Instances
 * come from FromJson, since the constructor is protected; Time is read as a long, while the costs
 * are read as ints.
 */
namespace Belvevik.Kotr.Model
{
	public class CommanderHealingCost
	{
		protected CommanderHealingCost()
		{
		}
		
		public int FoodCost{ get; set; }

		public int WoodCost{ get; set; }
        
        public int SilverCost { get; set; }

		public int OreCost{ get; set; }

		public long Time{ get; set; }
		
		public static CommanderHealingCost FromJson(JsonNode node)
		{
			return new CommanderHealingCost()
			{
				FoodCost = node.GetField("food_cost").i,
				WoodCost  = node.GetField("wood_cost").i,
                SilverCost = node.GetField("silver_cost").i,
				OreCost = node.GetField("ore_cost").i,
                Time = node.GetField("time").l
			};
		}
	}
}
