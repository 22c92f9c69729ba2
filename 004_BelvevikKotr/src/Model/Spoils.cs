/*
 * Holds the resources and workers taken in a battle, plus bonus amounts for each resource but not
 * for workers, read from named JSON fields.
 */
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model
{
	namespace Battles
	{
		public class Spoils
		{
			public Spoils(int silver, int food, int stone, int timber, int ore, int workers)
			{
				Silver = silver;
				Food = food;
				Stone = stone;
				Timber = timber;
				Ore = ore;
				Workers = workers;
			}

			public int Silver { get; protected set; }
			public int Food { get; protected set; }
			public int Stone { get; protected set; }
			public int Timber { get; protected set; }
			public int Ore { get; protected set; }
			public int Workers { get; protected set; }
			public int SilverBonus { get; protected set; }
			public int FoodBonus { get; protected set; }
			public int StoneBonus { get; protected set; }
			public int TimberBonus { get; protected set; }
			public int OreBonus { get; protected set; }

			/// <summary>
			/// Only the taken amounts count; bonuses are ignored, so a result with bonuses but
			/// nothing taken returns false.
			/// </summary>
			public bool HasSomeSpoils()
			{
				return Silver > 0 || Food > 0 || Stone > 0 || Timber > 0 || Ore > 0 || Workers > 0;
			}

			public static Spoils FromJson(JsonNode json)
			{
				int silver = json["silver_taken"].i;
				int food = json["food_taken"].i;
				int stone = json["stone_taken"].i;
				// The timber amount and bonus come from the JSON fields named wood.
				int timber = json["wood_taken"].i;
				int ore = json["ore_taken"].i;
				int workers = json["workers_taken"].i;

				// Bonuses are set in an object initializer after construction, because the
				// constructor takes only the taken amounts.
				return new Spoils(silver, food, stone, timber, ore, workers)
				{
					SilverBonus = json["silver_bonus"].i,
					FoodBonus = json["food_bonus"].i,
					TimberBonus = json["wood_bonus"].i,
					OreBonus = json["ore_bonus"].i,
					StoneBonus = json["stone_bonus"].i
				};
			}
		}
	}
}
