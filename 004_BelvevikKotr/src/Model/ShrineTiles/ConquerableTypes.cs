/*
 * Gives the occupancy of a conquerable tile and numbers the conquerable kinds from 1.
 */
#region


#endregion

namespace Belvevik.Kotr.Model.ShrineTiles {
    public enum ConquerableTileState {
        UNOCCUPIED,
        OCCUPIEDBYME,
        OCCUPIEDOTHER
    }

    public enum ConquerableTypes {
        Resource = 1,
        Shrine,
        RealmTowerDefence,
        RealmTower
    }
}
