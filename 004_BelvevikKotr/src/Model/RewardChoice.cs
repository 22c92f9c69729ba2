/*
 * Holds the amounts of one reward option: premium currency, five resources and experience points.
 */
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
	public class RewardChoice
	{
        public RewardChoice(int premiumAmount, int silverAmount, int foodAmount, int timberAmount, int stoneAmount, int oreAmount, int xpAmount)
		{
			this.PremiumAmount  = premiumAmount;
	        this.SilverAmount   = silverAmount;
	        this.FoodAmount     = foodAmount;
			this.TimberAmount   = timberAmount;
			this.StoneAmount    = stoneAmount;
			this.OreAmount      = oreAmount;
	        this.XpAmount       = xpAmount;	
		}
		
		public int PremiumAmount   { get; protected set; }
	    public int SilverAmount    { get; protected set; }
	    public int FoodAmount      { get; protected set; }
		public int TimberAmount    { get; protected set; }
		public int StoneAmount     { get; protected set; }
		public int OreAmount       { get; protected set; }
	    public int XpAmount		   { get; protected set; }

		public static RewardChoice FromJson (JsonNode json)
		{
			// The arguments are positional and must follow the constructor order, so swapping two
			// lines would silently swap two amounts. "wood_amount" supplies TimberAmount.
			return new RewardChoice(
				json["premium_amount"].i,
				json["silver_amount"].i,
			    json["food_amount"].i,
			    json["wood_amount"].i,
			    json["stone_amount"].i,
			    json["ore_amount"].i,
			    json["xp_amount"].i
			);
		}
	}
}
