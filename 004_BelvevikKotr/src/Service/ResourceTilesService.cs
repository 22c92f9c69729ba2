/*
 * Exposes the resource tiles of the world grid and sends commanders to conquer tiles or recalls
 * them. The constructor maps two event types on the service's own EventBus to network commands
 * that share one BaseNetContext. Dispatching an event from SendCommander or RecallCommander runs
 * the matching command. Update must run before any lookup: it pulls in the grid and the spec, and
 * it fetches the WorldMapService that position lookups depend on.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.ResourceTiles.Command;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.ResourceTiles.Events;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Controller;

namespace Belvevik.Kotr.Service
{
	public class ResourceTilesService : BaseService, IModelService, IResourceTilesService
	{
		private ResourceTilesSpec _spec;

		public ResourceTilesService(KotrContext context) : base(context)
		{
			EventBus = new EventBus();
			TileGrid = null;
			
			string gameServerAddress = context.GameServerAddress;
			RequestMaker rMaker = context.RequestMaker;

			// Both commands share this context, so they use the same RequestMaker and therefore
			// the same session id and server address.
			BaseNetCommand.BaseNetContext bnContext = new BaseNetCommand.BaseNetContext(rMaker, gameServerAddress,
				context.ClientVersion);

			EventBus.MapCommand(EventTypes.CONQUER_RESOURCE_TILE.ToString(),
				new ConquerResourceTileCommand(bnContext));
			EventBus.MapCommand(EventTypes.RECALL_STATIONED_SQUAD.ToString(),
				new RecallStationedSquadCommand(bnContext));
		}

		public EventBus EventBus { get; set; }

		public Grid TileGrid { get; protected set; }
		public WorldMapService WorldMapService { get; set; }

		public ResourceTilesSpec ResourceTilesSpec
		{
			set { _spec = value; }
		}

		public override void Update(KotrModel model)
		{
			// Replaces the grid reference on each model update, so GetAllResourceTiles always
			// scans the latest grid.
			TileGrid = model.World.Grid;
			ResourceTilesSpec = model.StaticModel.ResourceTilesSpec;
			WorldMapService =(WorldMapService) KotrContext.Instance.Services.GetService(KotrContext.ServiceType.WORLDMAP_SERVICE);
		}

		public List<ResourceTile> GetAllResourceTiles()
		{
			// Returns a new list on each call. It is empty when no grid has been loaded yet.
			List<ResourceTile> resourceTiles = new List<ResourceTile>();
			if (TileGrid != null)
			{
				foreach (Tile t in TileGrid.Data)
				{
					if (t is ResourceTile)
					{
						resourceTiles.Add(t as ResourceTile);
					}
				}
			}
			return resourceTiles;
		}
		
		public void SendCommander(MapPoint pos, int commanderId, TravelPath path)
		{
			EventBus.Dispatch(new ConquerResourceTileEvent(commanderId, path));
		}

		public void RecallCommander(int commanderId)
		{
			EventBus.Dispatch(new RecallStationedCommanderEvent(commanderId));
		}

		public bool IsResourceTileAtPos(int x, int y)
		{
			return GetResourceTileByPos(x, y) != null;
		}

		/// <summary>
		/// Goes through the world map service rather than TileGrid, so it needs Update to have run
		/// first.
		/// </summary>
		public ResourceTile GetResourceTileByPos(int x, int y)
		{			
			return WorldMapService.GetResourceTile(x, y);
		}
	
		public ResourceTile GetTileForCommander(string userId, int commanderId)
		{
			if (userId == null)
			{
				// Only userId is checked, because commanderId is a value type and cannot be null.
				throw new ArgumentException("Null arguments are unacceptable. I need both user id and commander id");
			}
			// Linear scan over every resource tile; the first tile whose owner and commander both
			// match is returned, otherwise null.
			foreach (ResourceTile tile in GetAllResourceTiles())
			{
				if (userId.Equals(tile.UserInfo.UserId) && commanderId == tile.UserInfo.CommanderId)
				{
					return tile;
				}
			}
			return null;
		}
		
		public bool IsResourceTile(string id)
		{
			// The check is only a prefix test on the id; a null id throws.
			return id.StartsWith("rtd");
		}
	}
}
