namespace Belvevik.Kotr.Model
{
	/// A general, targeted in a battle
	public class BattleCommander
	{
		/// A proportion, between 0 and 1, for how much of this commander's forces were killed.
		/// 1 means that they were all killed.
		public float PercentageInjured
		{
			// Set only by the constructor, so the value is fixed once built.
			get;
			private set;
		}

		/// How much experience this commander gained that battle
		public int ExpGained
		{
			get;
			private set;
		}

		/// What level this commander was at the time
		public int Level
		{
			get;
			private set;
		}

		/// <summary>
		/// percentageInjured is expected in 0..1; SetupTroops passes 1 for a commander with no
		/// troops.
		/// </summary>
		public BattleCommander(float percentageInjured, int expGained, int level)
		{
			PercentageInjured = percentageInjured;
			ExpGained = expGained;
			Level = level;
		}
	}
}
