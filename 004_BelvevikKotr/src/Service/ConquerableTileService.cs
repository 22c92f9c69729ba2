/*
 * Serves shrine-tile queries and actions on the world map. The constructor builds a network
 * context from the context's server address, request maker and client version and maps the conquer
 * and recall-stationed-squad commands onto a private event bus. Update refreshes the tile grid,
 * kingdom level, world map service and shrine level specs, and the queries read those values.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using static Belvevik.Kotr.Controller.BaseNetCommand;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.ResourceTiles.Command;
using Belvevik.Kotr.ResourceTiles.Events;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Service
{
    public class ConquerableTileService : BaseService, IConquerableTilesService
    {
        public EventBus EventBus { get; set; }
        public Grid TileGrid { get; protected set; }
        public WorldMapService WorldMapService { get; set; }
        public int Level { get; set; }

        public Dictionary<int, ShrineLevelSpec> Specs { get; set; }

        public ConquerableTileService ( KotrContext context ) : base ( context )
        {
            EventBus = new EventBus ( );

            TileGrid = null;

            string url = context.GameServerAddress;
            RequestMaker requestMaker = context.RequestMaker;

            string clientVersion = context.ClientVersion;
            BaseNetContext ctx = new BaseNetContext ( requestMaker, url, clientVersion );
            EventBus.MapCommand ( EventTypes.CONQUER_RESOURCE_TILE.ToString ( ), new ConquerResourceTileCommand ( ctx ) );
            EventBus.MapCommand ( EventTypes.RECALL_STATIONED_SQUAD.ToString ( ), new RecallStationedSquadCommand ( ctx ) );
        }

        #region IModelService Implementation

        public override void Update ( KotrModel model )
        {
            TileGrid = model.World.Grid;
            Level = model.Kingdom.Level;
            WorldMapService = ( WorldMapService ) KotrContext.Instance.Services.GetService ( KotrContext.ServiceType.WORLDMAP_SERVICE );
            Specs = model.StaticModel.ShrineTilesSpec.Levels;
        }

        #endregion

        #region IConqueralbeTileService Implementation

        public List<ConquerableTile> GetAllConquerableTiles ( )
        {
            List<ConquerableTile> tiles = new List<ConquerableTile> ( );

            // Before the first Update there is no grid, so the result is an empty list.
            if ( TileGrid == null )
            {
                return tiles;
            }

            foreach ( Tile t in TileGrid.Data )
            {
                if ( t is ConquerableTile )
                {
                    tiles.Add ( t as ConquerableTile );
                }
            }

            return tiles;
        }

        /// <summary>
        /// Only the level range of the shrine's spec is carried into the tile data.
        /// </summary>
        public ShrineTileData GetShrineData ( ShrineInfo shrineInfo )
        {
            ShrineLevelSpec spec = GetShrineSpec ( shrineInfo.Type );

            return new ShrineTileData ( spec.MinLevel, spec.MaxLevel );
        }

        public bool CanAttack(ShrineInfo shrineInfo)
        {
            ShrineLevelSpec spec = GetShrineSpec(shrineInfo.Type);
            // Inclusive range; with a spec of 5 to 10, levels 5 and 10 may attack and level 11 may
            // not.
            return Level >= spec.MinLevel && Level <= spec.MaxLevel;
        }
        
        private ShrineLevelSpec GetShrineSpec(ShrineTypes type)
        {
            if(Specs.ContainsKey((int)type))
                return Specs[(int)type];
            
            // Shrine types without a spec fall back to a range of 0 to 1000.
            return new ShrineLevelSpec(0, 1000);
        }

        public void SendCommander ( MapPoint pos, int commanderId, TravelPath path )
        {
            // Goes through the shared context dispatcher, while recall below uses this service's
            // own event bus.
            Context.Dispatch ( new Belvevik.Kotr.ShrineTiles.Events.ConquerTileEvent ( commanderId, path ) );
        }

        public void RecallCommander ( int commanderId )
        {
            EventBus.Dispatch ( new RecallStationedCommanderEvent ( commanderId ) );
        }

        public bool IsShrineTileAtPos ( int x, int y )
        {
            return ( GetShrineTileByPos ( x, y ) != null );
        }

        /// <summary>
        /// Needs WorldMapService, which is set in Update.
        /// </summary>
        public ConquerableTile GetShrineTileByPos ( int x, int y )
        {
            return this.WorldMapService.GetShrineTile ( x, y );
        }
        #endregion
    }
}
