/*
 * Extends AttackStats with the army points a commander's troops use and their share of the level's
 * allowance, both set by CommanderData.CalculateStats.
 */
namespace Belvevik.Kotr.Model
{
    public class CommanderStats : AttackStats
    {
        private float _armyPointsPercentage;
        public CommanderStats()
        {
        }

        public int ArmyPointsUsed
        {
            get;
            internal set;
        }

        internal float ArmyPointsPercentage
        {
            set { this._armyPointsPercentage = value; }
        }
    }

}
