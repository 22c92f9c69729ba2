/*
 * Parses the gold cost of a commander level-up and whether it can be bought now from JSON; the
 * next_level_xp value is kept in a private field behind a write-only setter.
 */
namespace Belvevik.Kotr.Model
{
	public class CommanderLevelupCost
	{
        private int _expToNextLevel;
		public CommanderLevelupCost()
		{}
		
		public int Cost{ get; private set; }

		public bool IsThresholdMet{ get; private set; }

		private int ExpToNextLevel
        {
			set{ this._expToNextLevel = value; }
		}
		
		public static CommanderLevelupCost FromJson(JsonNode json)
		{
			CommanderLevelupCost info = new CommanderLevelupCost();
			info.Cost =  json["gold_cost"].i;
			info.IsThresholdMet = json["can_buy"].b;
			info.ExpToNextLevel = json["next_level_xp"].i;
            return info;
        }
    }
}
