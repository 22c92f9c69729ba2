using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;

using UnityEngine;

namespace Belvevik.Kotr.Model.WorldMap {
/*
    Abstract Base class for a tile in the world map, should be overriden by subclasses like Kingdom, Environment, Pit, etc...
*/
public abstract class Tile {
    /// <summary>
    /// The type field is never assigned here.
    /// </summary>
    private string _id;
    private MapPoint _point;
    private TileTypes _type;
    /// <summary>
    /// Subclasses pass their own id string; several of them pass an empty one.
    /// </summary>
    protected Tile(string id, int x, int y) {
        _id = id;
        _point = new MapPoint(x,y);
    }

    /// <summary>
    /// An ID that maps to the Model, e.g. "K" for Kingdom, "PI" for pit. Not Used yet
    /// </summary>
    public string  Id { get { return _id; } }


    public int X { get { return _point.X; } }
    public int Y { get { return _point.Y; } }
    public MapPoint Point { get { return _point; } }

    public virtual bool IsKingdom() { return false; }
    public virtual bool IsEnvironment() { return false; }
    public virtual bool IsResource() { return false; }
    public virtual bool IsPortal() { return false; }
}
}
