/*
 * Holds a wall's attack and hit-point values as plain integers.
 */
#region


#endregion

namespace Belvevik.Kotr.Api {
    public struct WallsStatValues {
        public int AttackVal;
        public int HPVal;
    }
}
