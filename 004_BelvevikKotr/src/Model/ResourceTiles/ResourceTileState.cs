/*
 * Tells whether a resource tile is free, held by this player, or held by someone else.
 */
#region


#endregion

namespace Belvevik.Kotr.Model.ResourceTiles {
    public enum ResourceTileState {
        UNOCCUPIED,
        OCCUPIEDBYME,
        OCCUPIEDOTHER
    }
}
