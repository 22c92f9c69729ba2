/*
 * Builds a grid of map tiles for one region from JSON and lays one grid over another. FromJson
 * runs CreateTileCache, which indexes each tile node by its "x:y" key and counts conquerable
 * resource tiles, then CreateTileMatrix, which turns each node into a Tile subclass by type code,
 * then derives the region and bounds from the first key. Conquerable resource tiles arrive later
 * through async info requests whose callbacks write into the live world grid and mark it updated
 * once the count reaches zero. MergeGrid copies this grid into a fresh matrix and overwrites cells
 * with another grid's tiles.
 */
using System.Collections;
using System.Collections.Generic;

using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Model.Info;

using UnityEngine;

namespace Belvevik.Kotr.Model.WorldMap
{ 
	/*
        Represents a square portion of the world
    */
	public class Grid
{
    /// <summary>
    /// Bounds are optional and stay null unless given; only tiles is asserted non-null.
    /// </summary>
    public Grid(SparseSquareMatrix<Tile> tiles, CustomDateTime time, int width, int height, MapPoint region,
        MapPoint boundsUpperLeft = null, MapPoint boundsLowerRight = null) {
        Utils.Assert(tiles != null);
        Data = tiles;
        Width = width;
        Height = height;
        ServerTime = time;
        Region = region;
        BoundsUpperLeft = boundsUpperLeft;
        BoundsLowerRight = boundsLowerRight;
    }

    public CustomDateTime ServerTime { get; protected set; }
    public SparseSquareMatrix<Tile> Data { get; protected set; }
    public int Width { get; protected set; }
    public int Height { get; protected set; }
    public MapPoint Region { get; protected set; }
    public MapPoint BoundsUpperLeft { get; protected set; }
    public MapPoint BoundsLowerRight { get; protected set; }
    
    /// <summary>
    /// Merges the specified grids using the static grid tiles first and replacing all sparse tiles overtop of it.
    /// </summary>
    public Grid MergeGrid(Grid sparseGrid) {
    
        //Replace the tiles in the grid with the sparse tiles from the server
        SparseSquareMatrix<Tile> tiles = new SparseSquareMatrix<Tile>(this.Width);
        // Copying into a new matrix leaves this grid's Data untouched, so the static grid can be
        // merged again for each update.
        foreach (Tile tile in Data) {
            tiles[tile.X, tile.Y] = tile;
        }

        // The result keeps this grid's size, region and bounds but takes the other grid's server
        // time.
        var newGrid = new Grid(tiles, sparseGrid.ServerTime, this.Width, this.Height, Region);
        newGrid.BoundsLowerRight = this.BoundsLowerRight;
        newGrid.BoundsUpperLeft = this.BoundsUpperLeft;

        // A sparse tile at the same coordinates replaces the static one, and cells the sparse grid
        // lacks keep the static tile.
        foreach (Tile tile in sparseGrid.Data)
        {
            newGrid.Data[tile.Point.X, tile.Point.Y] = tile;
        }

        return newGrid;
    }

    /// <summary>
    /// Caches tiles based on their X Y values based on tileKeys. 
    /// </summary>
    /// <returns>
    /// Returns a cache of tiles that were converted from the tilesJSON
    /// </returns>
    private static Dictionary<string, JsonNode> CreateTileCache(ArrayList tileKeys, JsonNode tilesJson, ref int crtTileCounter)
    {
        Dictionary<string,JsonNode> tileCache = new Dictionary<string, JsonNode>();

        
        // The count comes from tileKeys, which FromJson passes as tilesJson.keys itself, so key i
        // pairs with node i in tilesJson.list.
        for(int i = 0; i < tileKeys.Count; i++) {
            var key = (string)tilesJson.keys[i];
            
            tileCache.Add(key,(JsonNode)tilesJson.list[i]);
            // Counts conquerable resource tiles up front so the matrix builder knows how many
            // async info requests must finish before the grid is marked updated. Like the matrix
            // builder, it skips shrine entries without a "conquerable_tile" field.
            if(((JsonNode)tilesJson.list[i])["type"].i == (int)TileTypes.Conquerable && ((JsonNode)tilesJson.list[i]).HasField("conquerable_tile")) {
                string[] parts = key.Split(':');
                Utils.Assert(parts.Length == 2);

                int x = System.Convert.ToInt32(parts[0]);
                int y = System.Convert.ToInt32(parts[1]);
                // The tile is parsed here only to learn its Type and is then discarded;
                // CreateTileMatrix parses it again.
                var tile = ConquerableTile.FromJson(x, y, tileCache[key]["conquerable_tile"]);
                if(tile.Type == ConquerableTypes.Resource) {
                    crtTileCounter++;
                }
            }
        }

        return tileCache;
    }  
    //Create tiles in the tile variation over here
    private static SparseSquareMatrix<Tile> CreateTileMatrix(ArrayList tileKeys, Dictionary<string,JsonNode> tileCache, int crtTileCounter)
    {
        SparseSquareMatrix<Tile> tiles = new SparseSquareMatrix<Tile>(1000);
        var service = (IInfoService<ResourceTileInfo>)Context.KotrContext.Instance.Services.GetService(KotrContext.ServiceType.RESOURCE_TILE_INFO_SERVICE);

        int size = tileKeys.Count;

        for(int i = 0; i < size; i++) {
            string key = (string)tileKeys[i];

            string[] parts = key.Split(':');
            Utils.Assert(parts.Length == 2);

            int x = System.Convert.ToInt32(parts[0]);
            int y = System.Convert.ToInt32(parts[1]);

            // Dispatches on the numeric type code; a code matching no branch leaves the cell
            // empty.
            int type = tileCache[key]["type"].i;
            if(type == (int)TileTypes.Environment)
            {
                var t = EnvironmentTile.FromJson(x,y,tileCache[key]["environment_tile"]);
                tiles[x,y] = t;
            }
            else if(type == (int)TileTypes.Kingdom)
            {
                tiles[x,y] = KingdomTile.FromJson(x,y,tileCache[key]["kingdom_tile"]);
            }
            else if(type == (int)TileTypes.Portal)
            {
                // Portal tiles take only their position; the target region is computed from it.
                tiles[x,y] = PortalTile.FromJson(x,y);
            }
            else if(type == (int)TileTypes.Resources) {
                // Resource tiles are keyed by the raw "x:y" string instead of the parsed
                // coordinates.
                tiles[x,y] = ResourceTile.FromJson(tileCache[key]["resource_tile"], key, "");
            }
            else if(type == (int)TileTypes.SpawnPoint)
            {
                tiles[x,y] = new SpawnTile("spawn_tile",x,y);
            }
            else if(type == (int)TileTypes.Conquerable)
            {
                if(tileCache[key].HasField("conquerable_tile")) {
                    var ct = ConquerableTile.FromJson(x, y, tileCache[key]["conquerable_tile"]);
                    if(ct.Type == ConquerableTypes.Resource) {

                        // The cell stays empty until the info reply arrives; the callback then
                        // builds a ResourceTile from the conquerable tile's id, owner and point
                        // plus the fetched level, type, count and production start.
                        service.Request(ct.CID,
                            delegate(string userId, ResourceTileInfo info) {
                                tiles[x,y] = new ResourceTile(ct.Id, info.Level, (ResourceTypes)info.Type, info.Count, 
                                    ct.UserInfo, ct.Point, info.ProductionStartTimeServer, KotrContext.Instance.Model.Kingdom.UserId, info.MaxCollectable);
                                // crtTileCounter is this method's own copy of the count, captured
                                // by every callback, so each reply lowers the same remaining
                                // total, and the reply that brings it to zero marks both matrices
                                // updated.
                                crtTileCounter--;
                                // World merges by copying tiles into a fresh matrix, so a write to
                                // this matrix alone would not reach the world's current grid.
                                KotrContext.Instance.Model.World.Grid.Data[x,y] = tiles[x,y];
                                if(crtTileCounter == 0)
                                {
                                    tiles.HasBeenUpdated = true;
                                    KotrContext.Instance.Model.World.Grid.Data.HasBeenUpdated = true;
                                }
                            }, true
                        );
                    }
                    else {
                        tiles[x,y] = ct;
                    }
                }
            }
            else if(type == (int)TileTypes.Null)
            {
                tiles[x,y] = new NullTile("",x,y);
            }
            else if(type == (int)TileTypes.Block)
            {
                tiles[x,y] = new BlockTile("", x, y);
            }
            else if(type == (int)TileTypes.SpawnBlock)
            {
                tiles[x,y] = new SpawnBlockTile("", x, y);
            }
        }

        return tiles;
    }

    /// <summary>
    /// The region comes from the first tile key alone, so tileKeys must hold at least one entry.
    /// </summary>
    private static MapPoint GetRegionPoint(ArrayList tileKeys) {
        var service = (WorldMapService)Context.KotrContext.Instance.Services.GetService(KotrContext.ServiceType.WORLDMAP_SERVICE);
        var tilePoint = KeyToPoint((string)tileKeys[0]);
        return service.GetMapController().TileToRegion(tilePoint);
    }

    public static Grid FromJson(JsonNode json) {
        // Width and height both equal the configured region size; the JSON carries no size.
        int gridSize = KotrContext.Instance.Model.StaticModel.MapDataConfig.RegionSize;

        CustomDateTime serverTime = null;

        if(json.HasField("server_time")) {
            // ServerTime stays null when the reply has no server_time field.
            serverTime = KotrContext.Instance.DateTimeFactory.Parse(json["server_time"].str);
        }

        int width = gridSize;
        int height = gridSize;

        Utils.Assert(json.HasField("grid"));

        JsonNode gridJson = json["grid"];

        int crtTileCounter = 0;

        Utils.Assert(gridJson.HasField("tiles"));
        JsonNode tilesJson = gridJson["tiles"];
        //This works because the Dictionary constructs in a key-value order
        ArrayList tileKeys = tilesJson.keys;
        
        Dictionary<string,JsonNode> tileCache = CreateTileCache(tileKeys, tilesJson, ref crtTileCounter);
        SparseSquareMatrix<Tile> tiles = CreateTileMatrix(tileKeys,tileCache,crtTileCounter);

        MapPoint regionPoint = GetRegionPoint(tileKeys);
        // Bounds are the region scaled by region size: with size 20 and region (2,3), ul is
        // (40,60) and lr is (60,80).
        MapPoint ul = new MapPoint(regionPoint.X * gridSize,regionPoint.Y *gridSize);
        MapPoint lr = new MapPoint(ul.X + gridSize, ul.Y + gridSize);

        return new Grid(tiles,serverTime,width,height,regionPoint,ul, lr);
    }
    /// <summary>
    /// Returns the tile at the specified x and y coordinates.
    /// Can return null if the tile is not in the grid.
    /// </summary>
    public Tile At(int x, int y) {
        return Data[x, y];
    }

    /// <summary>
    /// Read-only indexer with the same lookup as At.
    /// </summary>
    public Tile this[int x, int y] {
        get { return Data[x, y]; }
    }

    /// <summary>
    /// Parses an "x:y" key, so "12:7" gives (12,7); Convert.ToInt32 throws on non-numeric parts.
    /// </summary>
    private static MapPoint KeyToPoint(string key) {
        string[] parts = key.Split(':');
        Utils.Assert(parts.Length == 2);

        int x = System.Convert.ToInt32(parts[0]);
        int y = System.Convert.ToInt32(parts[1]);

        return new MapPoint(x,y);
    }
}
}
