/*
 * Holds the map state used for rendering: each World lays a server grid over a shared static grid.
 * UpdateStaticGrid must run before FromJson, which otherwise throws. Open regions and public paths
 * live in static properties, so each new World replaces the open region list for every reader.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Belvevik.Kotr.Service;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Model.ResourceTiles;

using UnityEngine;

namespace Belvevik.Kotr.Model.WorldMap
{ 
	/*
    	World state at a given point in time for rendering a bit of a (moving) grid
	*/
public class World  {

  public World(Grid grid, List<MapPoint> openRegionIds) {
    this.Grid = StaticGrid.MergeGrid(grid);
    OpenRegionIds = openRegionIds;
  }
	
  public Grid Grid { get; protected set; }
  public static List<PublicPath> PublicPaths { get; protected set; }
  public static List<MapPoint> OpenRegionIds { get; protected set; }
  public static Grid StaticGrid { get; protected set; }

  public static World FromJson(JsonNode json) {
    if (StaticGrid != null)
    {
        return new World(Grid.FromJson(json), ParseRegionIds(json));
    }
    else
    {
        throw new Exception();
    }
  }

  public static void UpdateStaticGrid(string json) {
        var jsonNode = new JsonNode(json);
        // The static grid is parsed through Grid.FromJson as well, so its JSON needs the same grid
        // and tiles fields.
        StaticGrid = Grid.FromJson(jsonNode);
  }

  public static void UpdatePublicPaths(JsonNode json) {
    PublicPaths = PublicPath.FromJson(json);
  }

    private static List<MapPoint> ParseRegionIds(JsonNode json) {
        List<MapPoint> regionIdList = new List<MapPoint>();
        // Each entry of open_regions becomes a MapPoint, in array order.
        ArrayList openRegions = json.GetField("open_regions").list;
        foreach (JsonNode node in openRegions) {
            regionIdList.Add(MapPoint.FromJson(node));
        }
        return regionIdList;
    }
}
}
