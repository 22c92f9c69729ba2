/*
 * Defines path directions and tile kind codes for the world map.
 */
#region

using System;

#endregion

namespace Belvevik.Kotr.Model.WorldMap {
    public enum PublicPathType {
        OUTGOING,
        RETURNING
    }

    /// <summary>
    /// The codes skip 5 and 8, so a value read as an integer may match no named tile.
    /// </summary>
    public enum TileTypes {
        Kingdom = 1,
        Environment = 2,
        SpawnPoint = 3,
        Resources = 4,
        Portal = 6,
        Null = 7,
        Conquerable = 9,
        Block = 10,
        SpawnBlock = 11
    }
}
