/*
 * Numbers resource tile kinds and shrine kinds from zero for world-map info.
 */
#region


#endregion

namespace Belvevik.Kotr.Model.Info {
    /// <summary>
    /// Uses the same names and numbers as ResourceTypes, so a value cast between the two keeps its
    /// resource.
    /// </summary>
    public enum ResourceTileTypes {
        ORE = 0,
        FOOD,
        TIMBER,
        STONE,
        SILVER,
        WORKER
    }

    /// <summary>
    /// Runs from 0 to 11, and the last four entries are walls, one per diagonal direction.
    /// </summary>
    public enum ShrineTypes {
        FAITH = 0,
        DAMNED,
        FIRE,
        HASTE,
        PROTECTION,
        STRENGTH,
        OPPRESSION,
        TOWER,
        NW_WALL,
        NE_WALL,
        SW_WALL,
        SE_WALL
    }
}
