/*
 * Tile for a spawn point cell; adds nothing to Tile.
 */
namespace Belvevik.Kotr.Model.WorldMap {
public class SpawnTile : Tile {
    public SpawnTile(string id, int x, int y) : base(id,x,y) {
    }
}
}
