/*
 * Answers map queries by reading tiles, the kingdom location and public paths from the latest
 * model, and converts tile positions to regions and chunks through a map controller. Update stores
 * the model each time but builds the controller only once, from the first model's map
 * configuration. Tile getters return null until the model reports itself available, and also when
 * the tile is of another kind.
 */
using System;
using System.Collections.Generic;

using Belvevik.RoboPuppy;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Context.Events.WorldMap;

using Math = System.Math;

namespace Belvevik.Kotr.Service
{
	public class WorldMapService : BaseService, IModelService, IWorldMapService
	{
		KotrModel _model;
		private MapController _mapController;
		
		public WorldMapService(Belvevik.RoboPuppy.Context context) : base(context) {}
		
		public override void Update(KotrModel model)
		{
			_model = model;
			// Later models with a different map configuration do not rebuild the controller.
			if (_mapController == null)
			{
				_mapController = new MapController(_model.StaticModel.MapDataConfig);
			}
		}
		
		public Grid GetGrid()
		{
			return _model.World.Grid;
		}
		
		public int GetRegionSize()
		{
			return _mapController.GetRegionSize();
		}
		
		public Grid GetStaticGrid()
		{
			return World.StaticGrid;
		}
		
		public bool IsOurKingdom(int x, int y)
		{
			return x == _model.Kingdom.Location.X && y == _model.Kingdom.Location.Y;
		}
		
		public bool IsEnemyKingdom(int x, int y)
		{
			return this.GetKingdom(x, y) != null && !IsOurKingdom(x, y);
		}
		
		public bool IsPortal(int x, int y)
		{
			return (GetPortalTile(x, y) != null);
		}
		
		public bool IsTileInRange(int x, int y)
		{
			// Widened to long before subtracting and squaring, so large coordinates cannot
			// overflow int. A kingdom at (10,10) and a tile at (13,14) give 9 + 16 = 25, which is
			// in range when the maximum distance is 5.
			long dx = (long)_model.Kingdom.Location.X - x;
			long dy = (long)_model.Kingdom.Location.Y - y;
			
			long maxDist = _model.StaticModel.Config.MaxTravelDistance;
			
			return dx*dx + dy*dy <= maxDist*maxDist;
		}
		
		public KingdomTile GetKingdom(int x, int y)
		{
			if (!_model.ModelAvailable)
				return null;
			
			Tile gridItem = _model.World.Grid[x, y];
			if (gridItem == null || !gridItem.IsKingdom())
			{
				return null;
			}
			
			return (KingdomTile)gridItem;
		}
		
		public ResourceTile GetResourceTile(int x, int y)
		{
			if (!_model.ModelAvailable)
				return null;
			
			Tile gridItem = _model.World.Grid[x, y];
			if (gridItem == null || !gridItem.IsResource())
			{
				return null;
			}
			
			return (ResourceTile)gridItem;
		}

		public ConquerableTile GetShrineTile(int x, int y)
		{
			if (!_model.ModelAvailable)
				return null;

			Tile tile = _model.World.Grid[x, y];
			// Uses a type test rather than a kind check, so a null tile, or any tile that is not a
			// ConquerableTile, yields null.
			ConquerableTile shrineTile = tile as ConquerableTile;

			return shrineTile;
		}
		
		public PortalTile GetPortalTile(int x, int y)
		{
			if (!_model.ModelAvailable)
				return null;
			
			Tile gridItem = _model.World.Grid[x, y];
			if (gridItem == null || !gridItem.IsPortal())
			{
				return null;
			}
			
			return (PortalTile)gridItem;
		}
		
		public MapPoint GetOurKingdomLocation()
		{
			// A missing model or kingdom surfaces as a NullReferenceException and is turned into a
			// null location.
			try
			{
				return _model.Kingdom.Location;
			}
			catch (NullReferenceException)
			{
				return null;
			}
		}
		
		public bool HasKingdomLocation()
		{
			return _model != null && _model.Kingdom != null && _model.Kingdom.Location != null;
		}
		
		public List<string> GetPublicPathIds()
		{
			List<string> pathIds = new List<string>();
			
			if (World.PublicPaths != null)
			{
				foreach (PublicPath p in World.PublicPaths)
				{
					if (ValidPath(p))
					{
						pathIds.Add(p.UID);
					}
				}
			}
			
			return pathIds;
		}
		
		public List<PublicPath> GetPublicPaths()
		{
			List<PublicPath> paths = new List<PublicPath>();
			if (World.PublicPaths == null)
			{
				return paths;
			}
			
			foreach (PublicPath p in World.PublicPaths)
			{
				if (ValidPath(p))
					paths.Add(p);
			}
			
			return paths;
		}
		
		public void RequestStaticGrid(MapPoint region)
		{
			Context.Dispatch(new GetStaticGridEvent(_mapController.RegionToChunks(region)));
		}
		
		public void RequestOurStaticGrid()
		{
			RequestStaticGrid(GetOurRegion());
		}
		
		public MapPoint GetRegionForLocation(MapPoint location)
		{
			return _mapController.TileToRegion(location);
		}
		
		public MapPoint GetOurRegion()
		{
			MapPoint location = GetOurKingdomLocation();
			return _mapController.TileToRegion(location);
		}
		
		public int GetOurRegionId()
		{
			return GetRegionId(GetOurRegion());
		}
		
		public int GetRegionId(MapPoint regionPosition)
		{
			// Position in the open region list, or -1 when IndexOf finds no equal point.
			return GetOpenRegions().IndexOf(regionPosition);
		}
		
		public List<MapPoint> GetOpenRegions()
		{
			
			if (World.OpenRegionIds != null)
			{
				return World.OpenRegionIds;
			}
			return new List<MapPoint>();
		}
		
		public MapController GetMapController()
		{
			return _mapController;
		}
		
		public int GetRealmDistance(MapPoint mapPointA, MapPoint mapPointB)
		{
			// Manhattan distance, so (0,0) to (3,4) gives 7.
			return Math.Abs(mapPointA.X - mapPointB.X) + Math.Abs(mapPointA.Y - mapPointB.Y);
		}

		/// <summary>
		/// Drops paths with JourneyCompletion of 1 or more and keeps paths that do not involve our
		/// user id. Of our own paths, only those where we defend and the path type is RETURNING
		/// pass.
		/// </summary>
		private bool ValidPath(PublicPath p)
		{
			if (!(p.JourneyCompletion < 1))
			{
				return false;
			}
			
			if (p.GetAttacker() != _model.Kingdom.UserId && p.GetDefender() != _model.Kingdom.UserId)
			{
				return true;
			}
			
			if (p.GetDefender().Equals(_model.Kingdom.UserId) && p.PathType == PublicPathType.RETURNING)
			{
				return true;
			}

            return false;
        }
	}
}
