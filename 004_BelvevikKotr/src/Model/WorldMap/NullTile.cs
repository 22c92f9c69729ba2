/*
 * Tile for a cell whose type code is Null; carries no extra data.
 */
namespace Belvevik.Kotr.Model.WorldMap {
public class NullTile : Tile {
    public NullTile(string id, int x, int y) : base(id,x,y) {

    }
}
}
