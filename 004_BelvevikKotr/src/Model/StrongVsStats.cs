/*
 * Holds four strength values in a fixed order (infantry, ranged, cavalry, monster) plus a parallel
 * array of deltas. FromUnitSpec copies the strengths from a UnitSpec and sets all deltas to zero;
 * a null spec gives null.
 */
namespace Belvevik.Kotr.Model
{
    public class StrongVsStats
    {
        const int STAT_COUNT = 4;

        public int[] stats = new int[STAT_COUNT];
        public int[] deltas = new int[STAT_COUNT];

        public static StrongVsStats FromUnitSpec(UnitSpec spec)
        {
            if(spec == null)
            {
                return null;
            }
            return new StrongVsStats()
            {
                stats = new int[]{ spec.InfantryStrength, spec.RangedStrength, spec.CavalryStrength, spec.MonsterStrength},
                deltas = new int[STAT_COUNT]
            };
        }

        /// <summary>
        /// Returns true only when all four stats and all four deltas match position by position;
        /// once any pair differs, the result stays false.
        /// </summary>
        public bool Equals(StrongVsStats other){
            bool equal = true;
            if(other == null)
            {
                return false;
            }

            for (int i = 0; i < STAT_COUNT; i++){

                equal = equal && other.stats[i] == stats[i];
                equal = equal && other.deltas[i] == deltas[i];
            }

            return equal;
        }
    }
}
