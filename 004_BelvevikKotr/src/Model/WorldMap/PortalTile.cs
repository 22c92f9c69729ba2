/*
 * Portal tile on a region's edge whose target region and enabled state are worked out from its
 * position. FromJson and UpdateEnabledState shift the tile's own region by one step toward each
 * edge the tile sits on, and enable the portal only if that neighbour is among the world map
 * service's open regions.
 */
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;

using UnityEngine;

namespace Belvevik.Kotr.Model.WorldMap  {
    /*
        Model class that represents a portal into another world map region
    */
public class PortalTile : Tile {
    private bool _enabled;
    public PortalTile(string id, int x, int y, MapPoint region, bool enabled) : base(id,x,y) {
        Region = region;
        _enabled = enabled;
    }

    /// <summary>
    /// ID of the region this portal goes to
    /// </summary>
    public MapPoint Region { get; protected set; }

    public override bool IsPortal() {
        return true;
    }

    public bool IsEnabled() {
        return _enabled;
    }

    /// <summary>
    /// Recomputes only the enabled flag from the current open regions; Region keeps the value set
    /// at construction.
    /// </summary>
    public void UpdateEnabledState() {
        bool enabled = false;
        int regionSize = KotrContext.Instance.Model.StaticModel.MapDataConfig.RegionSize;
        var service = (WorldMapService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.WORLDMAP_SERVICE);
        MapPoint currentRegion = service.GetMapController().TileToRegion(new MapPoint(Point.X, Point.Y));
        
        // Same edge shift as FromJson, applied to the tile's own Point.
        if (Point.X % (regionSize) == 0) {
            currentRegion.X--;
        }
    
        if ((Point.X + 1) % (regionSize) == 0) {
            currentRegion.X++;
        }
    
        if (Point.Y % (regionSize) == 0) {
            currentRegion.Y--;
        }

        if ((Point.Y + 1) % (regionSize) == 0) {
            currentRegion.Y++;
        }

        var openRegions = service.GetOpenRegions();
        // The loop does not stop at a match, but any match sets enabled; with no open regions the
        // portal stays disabled.
        foreach (MapPoint region in openRegions) {
            if (currentRegion == region) {
                enabled = true;
            }
        }

        _enabled = enabled;
    }

    public static PortalTile FromJson(int x, int y) {
        string id = "";
        int regionSize = KotrContext.Instance.Model.StaticModel.MapDataConfig.RegionSize;
        var service = (WorldMapService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.WORLDMAP_SERVICE);
        MapPoint currentRegion = service.GetMapController().TileToRegion(new MapPoint(x, y));
        
        // With region size 20, x 40 gives 40 % 20 == 0 and moves the target one region down on X,
        // while x 59 gives 60 % 20 == 0 and moves it one up; y works the same way, so a corner
        // cell shifts on both axes.
        if (x % (regionSize) == 0) {
            currentRegion.X--;
        }
    
        if ((x + 1) % (regionSize) == 0) {
            currentRegion.X++;
        }
    
        if (y % (regionSize) == 0) {
            currentRegion.Y--;
        }

        if ((y + 1) % (regionSize) == 0) {
            currentRegion.Y++;
        }

        bool enabled = false;
        var openRegions = service.GetOpenRegions();
        foreach (MapPoint region in openRegions) {
            if (currentRegion == region) {
                enabled = true;
            }
        }

        return new PortalTile(id, x, y, currentRegion, enabled);
    }
}
}
