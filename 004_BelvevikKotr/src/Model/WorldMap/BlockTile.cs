/*
 * Tile for a blocked map cell; adds nothing to Tile.
 */
namespace Belvevik.Kotr.Model.WorldMap {
public class BlockTile : Tile {
    public BlockTile(string id, int x, int y) : base(id,x,y) {
    }
}
}
