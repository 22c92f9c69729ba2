/*
 * Tile for a cell of the SpawnBlock type; adds nothing to Tile.
 */
namespace Belvevik.Kotr.Model.WorldMap {
public class SpawnBlockTile : Tile {
    public SpawnBlockTile(string id, int x, int y) : base(id,x,y) {
    }
}    
}
