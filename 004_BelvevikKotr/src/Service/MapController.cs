/*
 * Converts between world-map tile, region and chunk grids, using the region and chunk sizes from
 * the given MapDataConfig.
 */
using System;
using System.Collections.Generic;

using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;

namespace Belvevik.Kotr.Service
{
  public class MapController
  {
    private readonly MapDataConfig _mapData;

    public MapController (MapDataConfig mapDataConfig)
    {
      _mapData = mapDataConfig;
    }

    /// <summary>
    /// Floor division keeps negative coordinates in the correct cell: with width 16, tile (35, -1)
    /// gives (2, -1), whereas integer division would give (2, 0).
    /// </summary>
    private MapPoint ChangeUpScale (int x, int y, int width)
    {
      x = (int)Math.Floor ((float)x / (float)width);
      y = (int)Math.Floor ((float)y / (float)width);
      return new MapPoint (x, y);
    }

    private MapPoint ChangeDownScale (int x, int y, int width)
    {
      x = x * width;
      y = y * width;
      return new MapPoint (x, y);
    }

    /// <summary>
    /// Example with RegionSize 16 and ChunkSize 4: region (2,3) becomes tile (32,48), then chunk
    /// (8,12), and 16/4 = 4, so it yields chunks x 8–11 by y 12–15, with x in the outer loop.
    /// </summary>
    private List<MapPoint> ChangeScale (int x, int y, int fromScale, int toScale)
    {
      MapPoint point = ChangeDownScale (x, y, fromScale);
      MapPoint baseUpPoint = ChangeUpScale (point.X, point.Y, toScale);

      int numhighresInLowRes = fromScale / toScale;

      List<MapPoint> points = new List<MapPoint> ();
      for (int i = baseUpPoint.X; i < baseUpPoint.X + numhighresInLowRes; i++) {
        for (int j = baseUpPoint.Y; j < baseUpPoint.Y + numhighresInLowRes; j++) {
          points.Add (new MapPoint (i, j));
        }
      }

      return points;
    }
    public MapPoint TileToRegion (MapPoint tile)
    {
      return ChangeUpScale (tile.X, tile.Y, _mapData.RegionSize);
    }

    public int GetRegionSize()
    {
      return _mapData.RegionSize;
    }

    public List<MapPoint> RegionToChunks (MapPoint region)
    {
      return ChangeScale (region.X, region.Y, _mapData.RegionSize, _mapData.ChunkSize);
    }
  }
}
