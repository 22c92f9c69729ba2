/*
 * Gives the rest of the game per-commander views built from the latest model snapshot, and turns
 * player actions such as unlock, activate, heal, recall, buying XP and army changes into
 * dispatched events. Update stores the new kingdom, military, race spec and speedup config, clears
 * every per-snapshot cache, and reports commanders that are new, changed or moved in or out of the
 * roster to the registered listener. GetCommander builds one CommanderData per id per snapshot
 * from the spec, the owned commander, its roster slot, resource tile, pending battle and defended
 * district, and the state-filtered roster queries reuse those objects through their own caches. A
 * separate cache serves commander info for map display: requests go out as events, their callbacks
 * wait under the event ID until the "cmd_info_r" handler answers, and the result is enriched with
 * kingdom, alliance, tile and shrine data before OnSuccess. Most queries read _military and
 * _raceSpec, so Update must have run first.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using static Belvevik.Kotr.Controller.BaseNetCommand;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Buffs;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Service
{
    public class CommanderService : BaseService, ICommanderService
    {
        /// <summary>
        /// Snapshot references replaced on every Update; before the first Update they are null.
        /// </summary>
        private Kingdom _kingdom;
        private Military _military;
        private RaceSpec _raceSpec;
        private SpeedupConfig _speedupConfig;
        /// <summary>
        /// Multicast delegate; RegisterCommanderListener keeps each listener in it at most once.
        /// </summary>
        private OnCommanderUpdate _onCommanderUpdate;

        /// <summary>
        /// Built lazily by GetCommander and emptied on every Update, so each CommanderData reflects
        /// only the current snapshot.
        /// </summary>
        private readonly Dictionary<int, CommanderData> _cachedCommanderData = new Dictionary<int, CommanderData>();
		/// <summary>
		/// These four id-list caches are keyed by the appendState flag, so each state holds at most
		/// two lists, one with the state suffix and one without; all are emptied on Update.
		/// </summary>
		private Dictionary<bool, List<string>> _cachedAttackingCommanderIds = new Dictionary<bool, List<string>>();
		private Dictionary<bool, List<string>> _cachedTravellingCommanderIds = new Dictionary<bool, List<string>>();
		private Dictionary<bool, List<string>> _cachedGatheringCommanderIds = new Dictionary<bool, List<string>>();
		private Dictionary<bool, List<string>> _cachedReturningCommanderIds = new Dictionary<bool, List<string>>();
		/// <summary>
		/// Lists of rostered commanders per state, filled on first query and emptied on Update.
		/// </summary>
		private Dictionary<CommanderState, List<CommanderData>> _cachedRosteredStateCommanders = new Dictionary<CommanderState, List<CommanderData>>();

        /// <summary>
        /// Map-info cache keyed "userId:commanderId"; unlike the other caches it survives Update,
        /// and entries leave only through ClearCommanderInfo or get overwritten by a newer
        /// response.
        /// </summary>
        private Dictionary<string, CommanderInfo> CommanderInfoCache = new Dictionary<string, CommanderInfo>(100);
        /// <summary>
        /// Callbacks waiting for an info response, keyed by the ID of the request event that was
        /// dispatched.
        /// </summary>
        private Dictionary<string, CallbackContainer<CommanderMapData>> cmdCallbacks = new Dictionary<string, CallbackContainer<CommanderMapData>>();


        public CommanderService ( RoboPuppy.Context ctx )
            : base( ctx )
        {
            _onCommanderUpdate = null;
            // Routes every info response to CommanderInfoHandler, which matches it to a waiting
            // callback.
            ctx.MapHandler( "cmd_info_r", CommanderInfoHandler );
        }

        public override void Update ( KotrModel model )
        {
            // Caches are cleared before anything else so that the listener calls below rebuild
            // data from the new model.
            _cachedCommanderData.Clear( );
			_cachedRosteredStateCommanders.Clear();
			_cachedAttackingCommanderIds.Clear();
			_cachedGatheringCommanderIds.Clear();
			_cachedReturningCommanderIds.Clear();
			_cachedTravellingCommanderIds.Clear();

            // Must run before _military is replaced, because it compares the previous military
            // with the new one; on the first Update _military is null and the list comes back
            // empty.
            List<Commander> updatedCommanders = GetUpdatedCommanders( model.Military );

            _kingdom = model.Kingdom;
            _military = model.Military;
            _raceSpec = model.StaticModel.GetTrinitySpec( );
            _speedupConfig = model.StaticModel.Config.SpeedupConfig;

            if ( _onCommanderUpdate != null )
            {
                foreach ( Commander c in updatedCommanders )
                {
                    // GetCommander throws for an id with no spec, so a listed commander without a
                    // spec would stop this loop.
                    _onCommanderUpdate( GetCommander( c.Id ) );
                }
            }
        }

        /// <summary>
        /// A slot counts as occupied only when it is not marked empty and holds a positive
        /// commander id.
        /// </summary>
        public bool IsRosterEmpty ( )
        {
            List<CommanderRosterSlot> roster = GetCommanderRoster( );

            foreach ( CommanderRosterSlot s in roster )
            {
                if ( !s.IsEmpty && s.CommanderId > 0 )
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Linear scan of the info cache; only the first entry whose CommanderId matches is
        /// removed, and nothing happens when none matches.
        /// </summary>
        private void ClearCommanderInfo(int commanderId)
        {
            string cacheKey = string.Empty;
            foreach(KeyValuePair<string, CommanderInfo> kvp in CommanderInfoCache)
            {
                if(kvp.Value.CommanderId == commanderId)
                {
                    cacheKey = kvp.Key;
                    break;
                }
            }
            
            if(!string.IsNullOrEmpty(cacheKey))
            {
                CommanderInfoCache.Remove(cacheKey);
            }
        }


        #region ICommanderService

        public List<CommanderLevel> GetCommanderLevels ( )
        {
            return _raceSpec.CommanderLevels.Levels;
        }

        /// <summary>
        /// A cached entry for a gathering commander whose tile was still null gets the tile looked
        /// up again on each call, so a tile that appears later in the resource service is picked up
        /// without waiting for the next Update.
        /// </summary>
        public CommanderData GetCommander ( int id )
        {
            if ( _cachedCommanderData.ContainsKey( id ) )
            {
                CommanderData cachedData = _cachedCommanderData[ id ];
                if ( cachedData.ResourceTile == null && cachedData.Commander != null && cachedData.Commander.State == CommanderState.GATHERING )
                {
                    cachedData.ResourceTile = GetTileForCommander( cachedData.Commander );
                }
                return cachedData;
            }

            CommanderSpec commanderSpec = GetCommanderSpec( id );
            if ( commanderSpec == null )
            {
                // Ids are validated against the race spec, not the owned commanders, so any spec
                // id is accepted even if the player owns no such commander.
                throw new ArgumentException( "Invalid commander id, spec not found. ID:" + id );
            }

            Commander commander = null;
            CommanderRosterSlot slot = null;
            ResourceTile tile = null;
            // When no owned commander matches, commander, slot and tile stay null and the data
            // describes a commander the player does not have.
            foreach ( Commander c in _military.Commanders )
            {
                if ( c.Id == id )
                {
                    commander = c;
                    slot = GetCommanderRosterSlot( c.Id );
                    tile = GetTileForCommander( commander );
                }
            }

            CommanderData data = new CommanderData( _raceSpec, _speedupConfig, commanderSpec, commander, slot );
            data.ResourceTile = tile;

            // Pending battle and defended district come from other services and are fixed in the
            // cached object until the next Update clears it.
            data.PendingBattle = KotrContext.Instance.Model.PendingBattles.GetBattleForCommander ( id );

            DefenseService defSvc = ( DefenseService ) KotrContext.Instance.Services.GetService ( KotrContext.ServiceType.DEFENSE_SERVICE );
            data.DefendingDistrict = defSvc.GetDefendingDistrictId ( id );

            _cachedCommanderData.Add( id, data );

            return data;
        }

        /// <summary>
        /// Finds the resource tile linked to a commander's deployment; states other than gathering,
        /// travelling and returning give null.
        /// </summary>
        private ResourceTile GetTileForCommander ( Commander commander )
        {
            ResourceTile tile = null;
            IResourceTilesService resourceService = null;
            // This early lookup is what the returning branch below relies on, since that branch
            // does not fetch the service itself.
            if ( commander.State == CommanderState.GATHERING || commander.State == CommanderState.TRAVELLING || commander.State == CommanderState.RETURNING )
            {
                resourceService = ( IResourceTilesService ) KotrContext.Instance.Services.GetService ( KotrContext.ServiceType.RESOURCE_TILE_SERVICE );
            }

            if ( commander.State == CommanderState.GATHERING )
            {
                resourceService = ( IResourceTilesService ) KotrContext.Instance.Services.GetService ( KotrContext.ServiceType.RESOURCE_TILE_SERVICE );
                tile = resourceService.GetTileForCommander ( _kingdom.UserId, commander.Id );
            }
            else if ( commander.State == CommanderState.TRAVELLING )
            {
                resourceService = ( IResourceTilesService ) KotrContext.Instance.Services.GetService ( KotrContext.ServiceType.RESOURCE_TILE_SERVICE );

                List<ResourceTile> resourceTiles = resourceService.GetAllResourceTiles ( );
                foreach ( ResourceTile t in resourceTiles )
                {
                    // A travelling commander is matched first by tile Id against the deployment's
                    // target name.
                    if ( t.Id.Equals ( commander.DeploymentData.TargetName ) )
                    {
                        tile = t;
                        break;
                    }
                }
                if ( tile == null )
                {
                    foreach ( ResourceTile t in resourceTiles )
                    {
                        // Fallback: the tile at the last point of the travel path; the path must
                        // have at least one point, or indexing Count - 1 throws.
                        if ( t.Position.Equals ( commander.DeploymentData.Path.Points [ commander.DeploymentData.Path.Points.Count - 1 ] ) )
                        {
                            tile = t;
                            break;
                        }
                    }
                }
            }
            else if ( commander.State == CommanderState.RETURNING )
            {
                // A returning commander is matched only by the tile at the last point of its path.
                List<ResourceTile> resourceTiles = resourceService.GetAllResourceTiles ( );
                foreach ( ResourceTile t in resourceTiles )
                {
                    if ( t.Position.Equals ( commander.DeploymentData.Path.Points [ commander.DeploymentData.Path.Points.Count - 1 ] ) )
                    {
                        tile = t;
                        break;
                    }
                }
            }
            return tile;
        }

        /// <summary>
        /// Waits one frame through the initial yield, then dispatches a sync event and notifies the
        /// listener with the already updated data.
        /// </summary>
        private System.Collections.IEnumerator SetCommanderAsHealedImpl ( CommanderData data )
        {
            yield return null;
            KotrContext.Instance.Dispatch( new Belvevik.Kotr.Context.Events.SyncEvent( ) );

            if ( _onCommanderUpdate != null )
            {
                _onCommanderUpdate(data);
            }
        }

        /// <summary>
        /// Does nothing unless the commander is healing; the flags and troop slots are changed on
        /// the cached object, so later GetCommander calls in this snapshot see the healed state.
        /// </summary>
        public void SetCommanderAsHealed ( int commanderId )
        {
            CommanderData data = GetCommander( commanderId );
            if ( data.Commander.IsHealing )
            {
                data.Commander.IsHealing = false;
                data.Commander.IsInjured = false;
                foreach ( Api.IUnitSlot slot in data.Commander.Army.TroopSlots )
                {
                    slot.SetHealed( );
                }

                KotrContext.Instance.CoroutineStarter.StartCoroutine ( SetCommanderAsHealedImpl ( data ) );
            }
        }

        public List<CommanderRosterSlot> GetCommanderRoster ( )
        {
            return _military.CommanderRoster;
        }

        /// <summary>
        /// True when some roster slot has this id, whether or not that slot is marked empty.
        /// </summary>
        public bool CommanderIsRostered ( int commanderId )
        {
            return ( GetCommanderRosterSlot( commanderId ) != null );
        }

        public CommanderRosterSlot GetCommanderRosterSlot ( int commanderId )
        {
            List<CommanderRosterSlot> roster = GetCommanderRoster( );

            foreach ( CommanderRosterSlot s in roster )
            {
                if ( s.CommanderId == commanderId )
                {
                    return s;
                }
            }

            return null;
        }

        /// <summary>
        /// Calls GetCommander for every spec, which also fills the per-snapshot data cache.
        /// </summary>
        public List<CommanderData> GetAllCommanders ( CommanderSpec.Platform platform = CommanderSpec.Platform.ALL )
        {
            List<CommanderData> cmds = new List<CommanderData>( );

            foreach ( CommanderSpec spec in _raceSpec.CommanderSpecs )
            {
                CommanderData data = GetCommander( spec.Id );

                // Free, locked commanders that are not cross-platform are left out entirely.
                if ( spec.AvailablePlatform != CommanderSpec.Platform.CROSS && spec.Cost == 0 && data.IsLocked )
                {
                    continue;
                }

                // Cross-platform specs are always kept; others are kept when their platform flag
                // shares at least one bit with the requested platform mask.
                if ( spec.AvailablePlatform == CommanderSpec.Platform.CROSS || ( ( int ) platform & ( int ) spec.AvailablePlatform ) > 0 )
                {
                    cmds.Add( data );
                }
            }

            return cmds;
        }

        /// <summary>
        /// The returned list is the cached instance, so changes a caller makes to it stay visible
        /// to other callers until the next Update.
        /// </summary>
        public List<string> GetRosteredAttackingCommandersIds(bool appendState)
        {
            if (_cachedAttackingCommanderIds.ContainsKey(appendState))
            {
                return _cachedAttackingCommanderIds[appendState];
            } 
            else 
            {
                List<string> retVal =  GetRosteredCommanderIdsByState(CommanderState.ATTACKING, appendState);
                _cachedAttackingCommanderIds.Add(appendState, retVal);
                return retVal;
            }
        }

        public List<string> GetRosteredTravellingCommandersIds(bool appendState)
        {
            if (_cachedTravellingCommanderIds.ContainsKey(appendState))
            {
                return _cachedTravellingCommanderIds[appendState];
            } 
            else 
            {
                List<string> retVal =  GetRosteredCommanderIdsByState(CommanderState.TRAVELLING, appendState);
                _cachedTravellingCommanderIds.Add(appendState, retVal);
                return retVal;
            }
        }

        public List<string> GetRosteredGatheringCommandersIds(bool appendState)
        {
            if (_cachedGatheringCommanderIds.ContainsKey(appendState))
            {
                return _cachedGatheringCommanderIds[appendState];
            }
            else 
            {
                List<string> retVal =  GetRosteredCommanderIdsByState(CommanderState.GATHERING, appendState);
                _cachedGatheringCommanderIds.Add(appendState, retVal);
                return retVal;
            }
        }

        public List<string> GetRosteredReturningCommandersIds(bool appendState)
        {
            if (_cachedReturningCommanderIds.ContainsKey(appendState))
            {
                return _cachedReturningCommanderIds[appendState];
            }
            else 
            {
                List<string> retVal =  GetRosteredCommanderIdsByState(CommanderState.RETURNING, appendState);
                _cachedReturningCommanderIds.Add(appendState, retVal);
                return retVal;
            }
        }

        /// <summary>
        /// Returns rostered commanders in the given state, in the order of _military.Commanders, as
        /// shared CommanderData objects from GetCommander.
        /// </summary>
        public List<CommanderData> GetRosteredCommandersByState(CommanderState state) 
        {
            // Checking if the key is there first 
            // and pulling that list array from there
            if (_cachedRosteredStateCommanders.ContainsKey(state))
            {
                return _cachedRosteredStateCommanders[state];
            }

            // Or else we calculate and 
            // add they key value pair for the state
            List<CommanderData> retVal = new List<CommanderData>();

            foreach (Commander commander in _military.Commanders) 
            {
                if (commander.State == state && CommanderIsRostered(commander.Id))
                {
                    retVal.Add (GetCommander(commander.Id));
                }
            }
            _cachedRosteredStateCommanders.Add(state, retVal);
            return retVal;
        }

        /// <summary>
        /// With appendState the entries take the form id, underscore, state name; commander 12 in
        /// GATHERING gives "12_GATHERING", otherwise just "12".
        /// </summary>
        private List<string> GetRosteredCommanderIdsByState(CommanderState state, bool appendState = false)
        {
            List<string> sList = new List<string>();
            List<CommanderData> cList = GetRosteredCommandersByState(state);
            foreach(CommanderData data in cList)
            {
                if(appendState)
                {
                    sList.Add(data.Id + "_" + state);
                } else 
                {
                    sList.Add("" + data.Id);
                }
            }
            return sList;
        }

        /// <summary>
        /// The action methods below only dispatch events; the model change they cause arrives
        /// through a later Update.
        /// </summary>
        public void UnlockCommander(int commanderId)
        {
            UnlockCommanderEvent e = new UnlockCommanderEvent(commanderId);
            KotrContext.Instance.Dispatch(e);
        }

        public void DeactivateCommander(int commanderId)
        {
            DeactivateCommanderEvent e = new DeactivateCommanderEvent(commanderId, false);
            KotrContext.Instance.Dispatch(e);
        }

        public void ActivateCommander(int id, int rosterIdx)
        {
            ActivateCommanderEvent e = new ActivateCommanderEvent(id, rosterIdx, false);
            KotrContext.Instance.Dispatch(e);
        }

        public void HealCommander(int commanderId)
        {
            HealArmyEvent e = new HealArmyEvent(commanderId);
            KotrContext.Instance.Dispatch(e);
        }

        public void SpeedupHealCommander (int commanderId, int cost, Belvevik.Kotr.Context.Events.SPEEDUP_CURRENCY currency = Belvevik.Kotr.Context.Events.SPEEDUP_CURRENCY.GOLD)
        {
            SpeedupHealingEvent evt = new SpeedupHealingEvent(commanderId, cost, currency);
            KotrContext.Instance.Dispatch ( evt );
        }

        public void RecallCommander(int commanderId)
        {
            RecallCommanderEvent e = new RecallCommanderEvent(commanderId);
            KotrContext.Instance.Dispatch(e);
            
            // Dropping the map-info entry makes the next GetCommanderInfo for this commander send
            // a fresh request.
            ClearCommanderInfo(commanderId);
        }

        public void BuyCommanderXp(int commanderId)
        {
            BuyCommanderXpEvent e = new BuyCommanderXpEvent(commanderId);
            KotrContext.Instance.Dispatch(e);
        }

        /// <summary>
        /// Sums unit army points times count over slots with a positive unit id; two slots of 3
        /// units at 5 points and 4 units at 2 points give 15 + 8 = 23.
        /// </summary>
        public int CalcArmyPointsUsed ( List<Api.IUnitSlot> slots )
        {
            int armyPoints = 0;

            foreach ( Api.IUnitSlot slot in slots )
            {
                if ( slot.UnitId > 0 )
                {
                    UnitSpec unitSpec = _raceSpec.GetUnitSpec( slot.UnitId );
                    armyPoints += unitSpec.ArmyPoints * slot.Count;
                }
            }

            return armyPoints;
        }

        public void UpdateArmySlots ( int commanderId, List<Api.IUnitSlot> slots )
        {
            UpdateArmyEvent evt = new UpdateArmyEvent( commanderId, slots );
            KotrContext.Instance.Dispatch( evt );
        }

        public CommanderHealingCost GetHealingCost(int commanderId)
        {
            return GetCommander(commanderId).Commander.HealingCost;
        }

        /// <summary>
        /// The heal buff is added only when the context is in debug mode; with a base time of 100
        /// and a buff of 0.2 that gives 100 + 20 = 120.
        /// </summary>
        public long GetCommanderHealTime(int commanderId)
        {
            CommanderHealingCost cost = GetCommander(commanderId).Commander.HealingCost;
            long time = cost.Time;
            if (KotrContext.Instance.IsDebug)
            {
                BuffService buffs = ( BuffService ) KotrContext.Instance.Services.GetService ( KotrContext.ServiceType.BUFF_SERVICE );
                time += ( long ) ( cost.Time * buffs.UserHealBuff );
            }
            return time;
        }

        public int GetCommanderSpeedupTravelTimeCost(int commanderId)
        {
			return 0;
        }

        /// <summary>
        /// Removing before adding keeps a listener from being registered twice.
        /// </summary>
        public void RegisterCommanderListener ( OnCommanderUpdate listener )
        {
            _onCommanderUpdate -= listener;
            _onCommanderUpdate += listener;
        }

        public void UnRegisterCommanderListener ( OnCommanderUpdate listener )
        {
            _onCommanderUpdate -= listener;
        }

        /// <summary>
        /// Walks levels in list order and returns the first whose troop restrictions contain the
        /// unit, or null when no level lists it.
        /// </summary>
        public CommanderLevel GetRequiredLevelToCommandTroop ( int unitId )
        {
            CommanderLevel troopLevel = null;
            foreach ( CommanderLevel level in GetCommanderLevels ( ) )
            {
                if ( level.TroopRestrictions.Contains ( unitId ) )
                {
                    troopLevel = level;
                    break;
                }
            }

            return troopLevel;
        }

        #endregion

        #region Commander Info Map cache

        /// <summary>
        /// A cached entry is reused only while its travel time remaining is positive; otherwise a
        /// new request is dispatched, and its callbacks replace any held under the same event ID.
        /// </summary>
        public void GetCommanderInfo(string userId, int commanderId, CallbackContainer<CommanderMapData> callbacks)
        {
            string key = string.Format("{0}:{1}", userId, commanderId);

            CommanderInfo cmd = null;

            if(CommanderInfoCache.ContainsKey(key))
            {
                cmd = CommanderInfoCache[key];
                if(cmd.TravelTimeRemaining > 0)
                {
                    CommanderLoaded(cmd, callbacks);
                    return;
                }
            }
            
            CommanderInfoEvent evt = new CommanderInfoEvent(userId, commanderId);
            KotrContext.Instance.Dispatch(evt);
            this.cmdCallbacks[evt.ID] = callbacks;
        }

        /// <summary>
        /// Responses whose trigger event ID has no waiting callback are ignored.
        /// </summary>
        private void CommanderInfoHandler(RoboPuppy.Event evt)
        {
            CommanderInfoResponseEvent infoRecievedEvent = (CommanderInfoResponseEvent)evt;

            if(this.cmdCallbacks.ContainsKey(infoRecievedEvent.TriggerEvent.ID))
            {
                if(infoRecievedEvent.Error)
                {
                    this.cmdCallbacks[infoRecievedEvent.TriggerEvent.ID].OnError();
                    this.cmdCallbacks.Remove(infoRecievedEvent.TriggerEvent.ID);
                }
                else
                {
                    CommanderInfo newCommanderInfo = infoRecievedEvent.CommanderInfo;
                    string key = string.Format("{0}:{1}", newCommanderInfo.UserId, newCommanderInfo.CommanderId);
                    // The cache key is built from the response, not from the request arguments.
                    this.CommanderInfoCache[key] = newCommanderInfo;

                    this.CommanderLoaded(newCommanderInfo, this.cmdCallbacks[infoRecievedEvent.TriggerEvent.ID]);
                    // The callback entry is removed on both the error and the success path, so
                    // each request is answered once.
                    this.cmdCallbacks.Remove(infoRecievedEvent.TriggerEvent.ID);
                }
            }
        }

        /// <summary>
        /// Builds map data in stages: first kingdom and alliance info for the owning user, then the
        /// resource tile at the target location, then shrine info when needed, and only then
        /// OnSuccess.
        /// </summary>
        private void CommanderLoaded(CommanderInfo commander, CallbackContainer<CommanderMapData> callbacks)
        {
            CommanderMapData data = new CommanderMapData(commander);
            IInfoAggregatorService infoAggregator = (IInfoAggregatorService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.INFO_AGGREGATOR_SERVICE);
            IResourceTilesService resTileService = (IResourceTilesService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.RESOURCE_TILE_SERVICE);
            IBuffService buffService = (IBuffService) KotrContext.Instance.Services.GetService(KotrContext.ServiceType.BUFF_SERVICE);
            IInfoService<ShrineInfo> shrineService = (IInfoService<ShrineInfo>)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.SHRINE_INFO_SERVICE);

            // Attach the models needed for this command for attacking or defending
            infoAggregator.GetAggregatePlayerInfo(commander.UserId, 
                                                  delegate(string userId, 
                                                           Model.KingdomInfo.KingdomInfo kInfo, 
                                                           AllianceInfo aInfo) 
                                     {
                                         data.Kingdom = kInfo;
                                         data.Alliance = aInfo;

                                                MapPoint point = commander.TargetLocation;
                                                if ( point != null ) 
                                                {   
                                                    data.ResTile = resTileService.GetResourceTileByPos(point.X, point.Y);
                                                }
                
                                                // Shrine data is requested only for resource-tile
                                                // battles where no resource tile was found at the
                                                // target and a conquerable tile id exists.
                                                if ( commander.BattleType == Model.BType.RESOURCE_TILE && 
                                                     data.ResTile == null && 
                                                     !string.IsNullOrEmpty(commander.ConquerableTileId) ) 
                                                {
                                                    shrineService.Request(commander.ConquerableTileId, (string shrineId, ShrineInfo info) => {
                                                        data.Shrine = info;
                                                        // Shrine buffs are filtered to the shrine's own
                                                        // type.
                                                        data.ShrineBuffs = buffService.GetBuffs(null, 
                                                            BuffTypes.SHRINE, 
                                                            null, 
                                                            new List<int>() {(int)data.Shrine.Type});
                                                        callbacks.OnSuccess(data);
                                                    }, false);
                                                } 
                                                else 
                                                {
                                                    callbacks.OnSuccess(data);
                                                }
                                     }, false);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Lists new commanders whose previous version is missing, no longer equal, or changed
        /// roster membership; commanders gone from the new model are not reported.
        /// </summary>
        private List<Commander> GetUpdatedCommanders ( Military newMilitary )
        {
            List<Commander> updates = new List<Commander>( );

            if ( _military != null )
            {
                // Search the commanders to find which one's are new and which have changed from the previous version of the model
                foreach ( Commander newCommander in newMilitary.Commanders )
                {
                    bool try_add = true;
                    foreach ( Commander oldCommander in _military.Commanders )
                    {
                        // A commander is dropped from updates only if an old commander with the
                        // same id is equal and its roster membership did not change.
                        if(oldCommander.Id == newCommander.Id && oldCommander.Equals(newCommander) && !RosterStateUpdated(newCommander.Id, _military, newMilitary))
                        {
                            try_add = false;
                        }
                    }

                    if(try_add)
                    {
                        updates.Add(newCommander);
                    }
                }
            }

            return updates;
        }
        
        private bool RosterStateUpdated(int commanderId, Military oldMilitary, Military newMilitary)
        {
            bool oldIsRostered = oldMilitary.IsRostered(commanderId);
            bool newIsRostered = newMilitary.IsRostered(commanderId);
            // Exclusive or: true exactly when the commander joined or left the roster between the
            // two snapshots.
            return newIsRostered ^ oldIsRostered;
        }

        /// <summary>
        /// Linear search over the race spec; null when no spec has this id.
        /// </summary>
        private CommanderSpec GetCommanderSpec ( int id )
        {
            foreach ( CommanderSpec spec in _raceSpec.CommanderSpecs )
            {
                if ( spec.Id == id )
                {
                    return spec;
                }
            }

            return null;
        }

        #endregion
    }
}
