/*
 * Connects the world map view (`_ui`) to the game services and event bus. The constructor attaches
 * UI callbacks and context handlers. Grid loading is a chain: `InitialGridSetup` or a portal or
 * home request asks for a realm's static grid, `HandleGetStaticGridResponse` initialises or
 * updates the UI and calls `GetGrid`, and `GetGrid` dispatches a `GetGridEvent` whose reply
 * reaches `GridHasUpdated`. Tile taps go through `OnUITileSelected`, which may move the selection
 * to an adjacent conquerable tile before `TrySelectTile` opens the matching radial menu.
 * `OnUpdatePaths` reconciles army paths: it removes finished ones, adds missing ones (mostly after
 * an asynchronous kingdom info lookup), then refreshes markers. `_panTarget`,
 * `_prevBoundsUpperLeft` and `_enemyTargetlocation` carry state between a request and its later
 * reply.
 */
using System;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Events.Battle;
using Belvevik.Kotr.Pve.Events;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Pve;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events.WorldMap;
using Belvevik.Kotr.ResourceTiles.Events;
using Belvevik.Kotr.ShrineTiles.Events;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Event = Belvevik.RoboPuppy.Event;
using Logger = Belvevik.Lumberjack.Logger;
using Grid = Belvevik.Kotr.Model.WorldMap.Grid;

namespace Belvevik.Kotr.View.WorldMap.Mediators
{

  /// <summary>
  /// Holds no map data of its own; every handler re-reads the services and pushes the result into
  /// `_ui`.
  /// </summary>
  public class WorldMapMediator : BaseSceneMediator
  {
    /// <summary>
    /// The view driven by this mediator; its callbacks are attached in the constructor and detached
    /// again in `CleanUpBeforeDestroy`, so it must outlive this object.
    /// </summary>
    protected WorldMapManager _ui;
    /// <summary>
    /// Only cleared in this class; `GoThroughPortal()` with no arguments returns early while it is
    /// null.
    /// </summary>
    private PortalTile _lastSelectedPortal;
    /// <summary>
    /// Upper-left corner of the static grid bounds as last recorded. `GetGrid` compares the new
    /// bounds with it to decide which edge to pan toward, so it must be updated only after that
    /// comparison.
    /// </summary>
    private MapPoint _prevBoundsUpperLeft;
    /// <summary>
    /// Remembers the tapped enemy kingdom because its shield lookup is asynchronous;
    /// `SetEnemyPlayerShield` reads it when the reply arrives, so a second enemy tap before then
    /// redirects the first reply's menu to the newer tile.
    /// </summary>
    private MapPoint _enemyTargetlocation;
    /// <summary>
    /// One-shot pan destination for the next grid load: `GetGrid` pans to it and sets it to null.
    /// While it is non-null, `HandleGetStaticGridResponse` passes `movePan` as false.
    /// </summary>
    private MapPoint _panTarget;

    /// <summary>
    /// Makes the full UI initialisation in `InitUI` run once; later grid loads only report a region
    /// change.
    /// </summary>
    private bool _uiInited;

    /// <summary>
    /// Stays false until the first `GET_GRID_RESPONSE` reaches `GridHasUpdated`; nothing here sets
    /// it back to false.
    /// </summary>
    public bool HasGrid { get; protected set; }


    /// <summary>
    /// Order: ask for pending incoming battles, register context handlers, then attach four UI
    /// callbacks with the flag false. `CleanUpBeforeDestroy` calls the same setters with the same
    /// methods and the flag true.
    /// </summary>
    public WorldMapMediator(WorldMapManager ui) : base()
    {
      _ui = ui;
      HasGrid = false;

      GetLatestIncomingBattles();
      RegisterEvents();
      _ui.SetRelocateKingdomTileHandler(new WorldMapManager.OnRelocateKingdomTile(OnRelocateKingdomTile), false);
      _ui.SetOnTileSelectedHandler(new WorldMapManager.OnTileSelected(OnUITileSelected), false);
      _ui.SetOnUpdatePathsHandler(OnUpdatePaths, false);
      _ui.SetOnUpdateAllianceHandler(OnUpdateAlliance, false);
    }

    #region init

    // called after all dependancies have been injected
    public void InitialGridSetup(MapPoint target)
    {
      // The cached static grid may be null or may belong to a realm other than the one now needed.
      Grid grid = WorldMapService.GetStaticGrid();
      _ui.CreatePathManager();
      // True only when a cached grid exists and covers our own region. Only then is the
      // pathfinding matrix filled, from our kingdom location.
      bool gridUpdated = grid != null && grid.Region == WorldMapService.GetOurRegion();
      if (gridUpdated)
      {
        _ui.PathManager.PopulatePathfindingMatrix(grid, GetOurKingdomLocation());
      }
      // With a target, its realm must be open. If the cached grid is missing or covers another
      // realm, a grid is requested and UI setup waits for `HandleGetStaticGridResponse`; otherwise
      // the UI is set up now and `GetGrid` pans straight to the target.
      if (target != null)
      {
        MapPoint targetRealm = ConvertToRealmPoint(target);
        if (GetOpenRegions().Contains(targetRealm))
        {
          // Set before any request so that the later grid response can pan to the target.
          _panTarget = target;
          if (grid == null || grid.Region != targetRealm)
            WorldMapService.RequestStaticGrid(targetRealm);
          else
          {
            InitUI();
            GetGrid();
          }
        }
        else
        {
          // A target in a closed realm leaves the map without UI setup or a grid request.
          Logger.LogUi(LogLevel.WARN,
            "WorldMapMediator:InitialGridSetup, Target not in an open realm");
        }
      }
      else
      {
        // With no target, the camera goes home; `gridUpdated` already tells whether the cached
        // grid is our region, so a request is sent only if it is not.
        _panTarget = WorldMapService.GetOurKingdomLocation();
        if (!gridUpdated)
          WorldMapService.RequestStaticGrid(WorldMapService.GetOurRegion());
        else
        {
          InitUI();
          GetGrid();
        }
      }
    }

    /// <summary>
    /// Requires a loaded static grid, because `grid.BoundsUpperLeft` is read directly. The first
    /// call passes user, race, grid, kingdom location and region to the view, then refreshes
    /// targets, kingdom info and paths, records the bounds and refreshes. `_uiInited` is set only
    /// at the end.
    /// </summary>
    private void InitUI()
    {
      if (!_uiInited)
      {
        Grid grid = WorldMapService.GetStaticGrid();
        _ui.InitFromModel(SettlementService.GetUserId(), SettlementService.GetRaceId(), grid, WorldMapService.GetOurKingdomLocation(), WorldMapService.GetOurRegion());
        ForceRefreshOrcsAndKingdomInfo();
        OnUpdatePaths();
        _prevBoundsUpperLeft = grid.BoundsUpperLeft;
        Refresh();
        _uiInited = true;
      }
      else
      {
        // Later calls only tell the view that the region changed, using the current static grid
        // and our kingdom location.
        _ui.OnRegionChanged(WorldMapService.GetStaticGrid(), WorldMapService.GetOurKingdomLocation());
      }
    }

    private void GetLatestIncomingBattles()
    {
      // Sent at construction and again on each `incoming_attack` notification.
      Dispatch(new GetPendingBattlesEvent("incoming"));
    }
    #endregion

    private void OnRelocateKingdomTile(MapPoint location)
    {
      // Relocation costs 2 premium currency, but only the balance is checked here. For example, a
      // balance of 1 resets the map mode and shows the gold alert, while 2 or more goes on to the
      // tile check.
      int amount = 2;
      if (SettlementService.GetCurrentResources().PremiumCurrency >= amount)
      {
        // Only an empty tile (where `At` returns null) triggers the relocation event; an occupied
        // tile is ignored and the map mode is left as it is.
        if (WorldMapService.GetGrid().At(location.X, location.Y) == null)
        {
          Dispatch(new RelocateKingdomTileEvent(location));
        }
      }
      else
      {
        _ui.Mode = WorldMapManager.MapMode.Normal;
        Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("get_gold_title"), L10NUtils.Localize("get_gold_body"));
      }
    }

    /// <summary>
    /// A null or empty id is ignored, and the callback is never called.
    /// </summary>
    public void RequestKingdomInfo(string user_id, InfoRecievedCallback<KingdomInfo> callback, bool force = false)
    {
      if (!string.IsNullOrEmpty(user_id))
      {
        KingdomInfoService.Request(user_id, callback, force);
      }
    }

    #region grid helpers

    public MapPoint ConvertToRealmPoint(MapPoint point)
    {
      return WorldMapService.GetRegionForLocation(point);
    }

    public MapPoint GetOurKingdomLocation()
    {
      return WorldMapService.GetOurKingdomLocation();
    }

    public MapPoint GetOurRegion()
    {
      return WorldMapService.GetOurRegion();
    }

    /// <summary>
    /// True only for a realm distance of exactly 1, so the same realm (distance 0) does not count
    /// as neighbouring.
    /// </summary>
    public bool IsNeighbouringRealm(MapPoint mapPointA, MapPoint mapPointB)
    {
      return WorldMapService.GetRealmDistance(mapPointA, mapPointB) == 1;
    }

    #endregion

    #region tile select

    /// <summary>
    /// Ignored until we have a kingdom location, and ignored for portal tiles. Beyond that, only
    /// our realm and realms at distance 1 react to taps.
    /// </summary>
    private void OnUITileSelected(MapPoint location)
    {
      if (WorldMapService.HasKingdomLocation())
      {
        if (WorldMapService.IsPortal(location.X, location.Y))
        {
          return;
        }

        var isOurRealm = WorldMapService.GetRegionForLocation(location) == WorldMapService.GetOurRegion();
        // The neighbour check runs only when the tile is not in our realm.
        var isNeighbourRealm = !isOurRealm && IsNeighbouringRealm(WorldMapService.GetRegionForLocation(location),
                                 WorldMapService.GetOurRegion());

        // show info view only if local realm or neighbouring realm
        if (isOurRealm || isNeighbourRealm)
        {
          // immediate location highlights take priority
          MapPoint[] highlightTileLocations =
          {
            // cross
            new MapPoint(location.X - 1, location.Y),
            new MapPoint(location.X, location.Y + 1),
            new MapPoint(location.X + 1, location.Y),
            new MapPoint(location.X, location.Y - 1),

            // diagonals
            new MapPoint(location.X - 1, location.Y - 1),
            new MapPoint(location.X - 1, location.Y + 1),
            new MapPoint(location.X + 1, location.Y - 1),
            new MapPoint(location.X + 1, location.Y + 1)
          };

          // When the tapped tile is a spawn block or environment tile, the eight adjacent tiles
          // are tried, cross first and then diagonals. For example, a tap on (10,10) tries (9,10),
          // (10,11), (11,10), (10,9), then the four corners.
          Tile extraHighlight = WorldMapService.GetGrid().At(location.X, location.Y);
          if (extraHighlight != null)
          {
            if (extraHighlight is SpawnBlockTile || extraHighlight is EnvironmentTile)
            {
              for (int i = 0; i < highlightTileLocations.Length; i++)
              {
                Tile tileToSelect = WorldMapService.GetGrid().At(highlightTileLocations[i].X,
                  highlightTileLocations[i].Y);
                // The first conquerable neighbour that `TrySelectTile` accepts ends the search. A
                // rejected neighbour has already had `ShowNoRadialMenu` called for it before the
                // loop moves on.
                if (tileToSelect is ConquerableTile && TrySelectTile(highlightTileLocations[i]))
                {
                  return;
                }
              }
            }
          }
          // Reached for ordinary tiles and when no neighbour was accepted; shows a menu for the
          // tapped tile itself, or none.
          TrySelectTile(location);
        }
      }
    }

    /// <summary>
    /// Checks run in a fixed order (our kingdom, enemy kingdom, PvE target, resource tile, shrine)
    /// and the first match wins. Only the final fallback returns false. For an enemy kingdom it
    /// returns true before the menu is shown, because the menu opens in the info callback.
    /// </summary>
    private bool TrySelectTile(MapPoint location)
    {
      bool handled = true;
      if (WorldMapService.IsOurKingdom(location.X, location.Y))
      {
        KingdomTile kingdom = WorldMapService.GetKingdom(location.X, location.Y);
        // The self menu is shown at once from settlement data. `SetSelfShield` ignores the tile's
        // user id and uses `SettlementService` values for id and name.
        KingdomInfo kingdomInfo = new KingdomInfo();
        UpdateInfoWithKingdomModel(ref kingdomInfo);
        SetSelfShield(kingdom.UserId, kingdomInfo);
      }
      else if (WorldMapService.IsEnemyKingdom(location.X, location.Y))
      {
        KingdomTile enemyKingdom = WorldMapService.GetKingdom(location.X, location.Y);
        _enemyTargetlocation = location;

        // Get Enemy Player Shield
        KingdomInfoService.Request(enemyKingdom.UserId, SetEnemyPlayerShield, false);
      }
      else if (PveService.IsPveAtPos(location.X, location.Y))
      {
        Target pveTarget = PveService.GetTargetByPos(location.X, location.Y);
        _ui.ShowPveAttackMenu(location, WorldMapService.IsTileInRange(location.X, location.Y), true, pveTarget);
      }
      else if (ResourceTilesService.IsResourceTileAtPos(location.X, location.Y))
      {
        ResourceTile rtTile = ResourceTilesService.GetResourceTileByPos(location.X, location.Y);
        _ui.ShowResourceTileAttackMenu(location, WorldMapService.IsTileInRange(location.X, location.Y), true, rtTile);
      }
      else if (ConquerableTilesService.IsShrineTileAtPos(location.X, location.Y))
      {
        ConquerableTile conquerableTile = ConquerableTilesService.GetShrineTileByPos(location.X, location.Y);
        // The final argument is false for realm towers and true for every other conquerable type.
        _ui.ShowShrineTileAttackMenu(location, WorldMapService.IsTileInRange(location.X, location.Y), true, conquerableTile,
          conquerableTile.Type != ConquerableTypes.RealmTower);
      }
      else
      {
        _ui.ShowNoRadialMenu(location);
        handled = false;
      }
      return handled;
    }

    /// <summary>
    /// The menu is always anchored at our own kingdom location; only level and shield state come
    /// from the info passed in.
    /// </summary>
    private void SetSelfShield(string userId, KingdomInfo kingdomInfo)
    {
      _ui.ShowSelfRadialMenu(WorldMapService.GetOurKingdomLocation(), SettlementService.GetUserId(), SettlementService.GetKingdomName(),
        kingdomInfo.Level, SettlementService.GetWatchTowerLevel(), kingdomInfo.Shielded);
    }

    private void SetEnemyPlayerShield(string userId, KingdomInfo kingdomInfo)
    {
      // Whether we may attack depends on the defender's level as judged by `BattleService`. The
      // range flag is computed separately from the stored location.
      bool canAttack = BattleService.CanAttack(kingdomInfo.Level);
      _ui.ShowEnemyRadialMenu(_enemyTargetlocation, WorldMapService.IsTileInRange(_enemyTargetlocation.X, _enemyTargetlocation.Y), canAttack, userId, kingdomInfo.Name, kingdomInfo.Level, kingdomInfo.Shielded);
    }
    #endregion

    public int GetRealmSize()
    {
      return WorldMapService.GetRegionSize();
    }

    public List<MapPoint> GetOpenRegions()
    {
      return WorldMapService.GetOpenRegions();
    }


    #region Portal Handling

    /// <summary>
    /// Mirrors the constructor: the same four handler setters are called with the flag true. It
    /// runs from `OnDestroy` before the base cleanup.
    /// </summary>
    private void CleanUpBeforeDestroy()
    {
      _lastSelectedPortal = null;
      _ui.SetRelocateKingdomTileHandler(new WorldMapManager.OnRelocateKingdomTile(OnRelocateKingdomTile), true);
      _ui.SetOnTileSelectedHandler(new WorldMapManager.OnTileSelected(OnUITileSelected), true);
      _ui.SetOnUpdatePathsHandler(OnUpdatePaths, true);
      _ui.SetOnUpdateAllianceHandler(OnUpdateAlliance, true);
    }

    public override void OnDestroy()
    {
      CleanUpBeforeDestroy();
      base.OnDestroy();
    }
    #endregion Portal Handling

    #region registering/un-registering events

    /// <summary>
    /// Most handlers use raw event names. The resource tile and PvE names come from their enum
    /// `ToString`, and the PvE battle reply is mapped on `PveService`'s own event bus rather than
    /// through `AddContextHandler`. The base registration runs last.
    /// </summary>
    public override void RegisterEvents()
    {
      AddContextHandler("RELOCATE_KINGDOM_TILE_RESPONSE", HandleSetTileResponse);
      AddContextHandler("GET_STATIC_GRID_RESPONSE", HandleGetStaticGridResponse);
      AddContextHandler("SYNC_RESPONSE", HandleKingdomUpdate);
      AddContextHandler(Belvevik.Kotr.ResourceTiles.Events.EventTypes.RECALL_STATIONED_SQUAD_RESPONSE.ToString(), HandleRecallStationedSquadResponse);
      AddContextHandler("GET_GRID_RESPONSE", GridHasUpdated);
      AddContextHandler("CREATE_BATTLE_RESPONSE", HandleCreateBattleResponse);
      AddContextHandler("CREATE_BATTLE_ERROR_RESPONSE", HandleCreateBattleErrorResponse);
      AddContextHandler("incoming_attack", HandleIncomingAttackNotification);
      
      PveService.EventBus.MapHandler(Belvevik.Kotr.Pve.Events.EventTypes.INITIATE_ATTACK_RESPONSE.ToString(),
        HandleCreatePveBattleResponse);

      // Both occupying and leaving a tile reload the grid chunks.
      AddContextHandler("occupy_tile", ConquerableTileStateChanged);
      AddContextHandler("leave_tile", ConquerableTileStateChanged);

      base.RegisterEvents();
    }

    /// <summary>
    /// Any occupy or leave event reloads the grid chunks without changing `movePan` or the pan
    /// target.
    /// </summary>
    private void ConquerableTileStateChanged(Event evt)
    {
      GetGrid();
    }
    #endregion

    #region Incoming event handlings w/ typecasts

    /// <summary>
    /// Skips until a static grid exists; otherwise it requests public paths for the region
    /// currently shown, on every periodic tick.
    /// </summary>
    public override void PeriodicUpdate()
    {
      if (WorldMapService.GetStaticGrid() == null)
      {
        return;
      }
      Dispatch(new GetPublicPaths(WorldMapService.GetStaticGrid().Region));
    }

    public void GetHomeStaticGrid()
    {
      // Pan target first, so the grid response pans home instead of using edge-based panning.
      _panTarget = WorldMapService.GetOurKingdomLocation();
      WorldMapService.RequestOurStaticGrid();
    }

    public void GoThroughPortal()
    {
      _panTarget = null;
      // Returns without any request while no portal is remembered.
      if (_lastSelectedPortal == null)
      {
        return;
      }
      GoThroughPortal(_lastSelectedPortal.Region, _panTarget);
    }

    /// <summary>
    /// The pan target is stored only for open regions, just before the request. A closed region
    /// shows an alert and leaves `_panTarget` as it was.
    /// </summary>
    public void GoThroughPortal(MapPoint portalPoint, MapPoint panTarget)
    {
      if (GetOpenRegions().Contains(portalPoint))
      {
        _panTarget = panTarget;
        WorldMapService.RequestStaticGrid(portalPoint);
      }
      else
      {
        Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("realm_not_open_title"),
          L10NUtils.Localize("realm_not_open"));
      }
    }

    /// <summary>
    /// Recalling a stationed squad changes tile occupancy, so the grid chunks are fetched again.
    /// </summary>
    private void HandleRecallStationedSquadResponse(Event evt)
    {
      GetGrid();
    }

    #region responses

    /// <summary>
    /// `InitUI` must run first, so the view has the new region before `GetGrid`. Edge-based panning
    /// is used only when no pan target is waiting. On the very first load, `InitUI` has already
    /// stored the new bounds, so the comparison in `GetGrid` finds no change.
    /// </summary>
    private void HandleGetStaticGridResponse(Event evt)
    {
      InitUI();
      GetGrid(_panTarget == null);
      // Recorded after `GetGrid` so that the next region change is compared with these bounds.
      _prevBoundsUpperLeft = WorldMapService.GetStaticGrid().BoundsUpperLeft;
    }

    public void ForceRefreshCurrentResourceTiles()
    {
      // Passes null for the PvE and conquerable lists and only the resource tiles as data.
      _ui.UpdateTargets(null, ResourceTilesService.GetAllResourceTiles(), null);
    }

    /// <summary>
    /// Pushes all three target lists, then requests our own kingdom info without forcing a refresh.
    /// When it arrives, every field is overwritten with the local settlement values and the model's
    /// alliance.
    /// </summary>
    public void ForceRefreshOrcsAndKingdomInfo()
    {
      _ui.UpdateTargets(PveService.GetCurrentTargets(), ResourceTilesService.GetAllResourceTiles(), ConquerableTilesService.GetAllConquerableTiles());
      KingdomInfoService.Request(SettlementService.GetUserId(),
        delegate(string userId, KingdomInfo kingdomInfo)
        {
          kingdomInfo.ExplicitSetAll(WorldMapService.GetOurKingdomLocation(),
                SettlementService.GetKingdomName(), SettlementService.GetBuildingRating(),
                SettlementService.GetOurSigilConfig(), SettlementService.GetShieldExpiryLocal(),
                SettlementService.GetLevel(), KotrContext.Instance.Model.Kingdom.Alliance,
                SettlementService.IsProtected());
        }, false
      );
    }

    private void HandleKingdomUpdate(Event evt)
    {
      ForceRefreshOrcsAndKingdomInfo();
    }

    public Belvevik.Kotr.Model.CommanderData GetCommander(int commanderId)
    {
      return CommanderService.GetCommander(commanderId);
    }

    /// <summary>
    /// With `movePan` set, the camera starts from the current pan position in tile space and, on
    /// each axis where the grid bounds moved, is placed half a viewport inside the edge it crossed.
    /// Example: the previous upper-left Y is 100 and the viewport height is 20. A new Y of 120
    /// gives 120+10=130, and a new Y of 80 gives 100-10=90. The X axis works the same way.
    /// </summary>
    public void GetGrid(bool movePan = false)
    {
      Grid grid = WorldMapService.GetStaticGrid();
      MapPoint upperLeft = grid.BoundsUpperLeft;
      var rect = _ui.GetTileSpaceRect();
      if (movePan)
      {
        var zoom = _ui.GetZoom();
        var movePosition = MapTouchCapture.WorldToTile(
          _ui.GetZoomCorrectedPanPosition());
        float panXTile = movePosition.X;
        float panYTile = movePosition.Y;

        if (upperLeft.Y < _prevBoundsUpperLeft.Y)
        {
          panYTile = _prevBoundsUpperLeft.Y - rect.height / 2;
        }
        else if (upperLeft.Y > _prevBoundsUpperLeft.Y)
        {
          panYTile = upperLeft.Y + rect.height / 2;
        }

        if (upperLeft.X > _prevBoundsUpperLeft.X)
        {
          panXTile = upperLeft.X + rect.width / 2;
        }
        else if (upperLeft.X < _prevBoundsUpperLeft.X)
        {
          panXTile = _prevBoundsUpperLeft.X - rect.width / 2;
        }

        // Tile values are scaled by zoom and rounded by `Convert.ToInt32` before conversion back
        // to a world position.
        _ui.SetPanPosition(
          MapTouchCapture.TileToWorld(System.Convert.ToInt32(panXTile*zoom),
            System.Convert.ToInt32(panYTile*zoom)));
        rect = _ui.GetTileSpaceRect();
      }
      else if (_panTarget != null)
      {
        // The pending pan target is consumed here, so it affects only one grid load.
        _ui.PanToTile(_panTarget.X, _panTarget.Y);
        _panTarget = null;
      }

      // Asks for every chunk of the static grid's region; the reply arrives as `GET_GRID_RESPONSE`
      // in `GridHasUpdated`.
      Dispatch(new GetGridEvent(WorldMapService.GetMapController().RegionToChunks(WorldMapService.GetStaticGrid().Region)));
    }

    protected override void HandleArmyReturnedNotification(Event evt)
    {
      base.HandleArmyReturnedNotification(evt);
      // The cast assumes the event is a `NotificationEvent` whose attributes carry `commander_id`;
      // a missing key throws.
      string attackerUID = ((NotificationEvent)evt).Notification.Attributes["commander_id"];
      _ui.ArmyReturned(attackerUID);
    }

    public string GetUserId()
    {
      return SettlementService.GetUserId();
    }

    /// <summary>
    /// Width, height and bounds come from the static grid, while the tile contents come from the
    /// model's world grid. Targets are pushed again afterwards so that they sit on the new chunks.
    /// </summary>
    private void GridHasUpdated(Event evt)
    {
      HasGrid = true;
      int width = WorldMapService.GetStaticGrid().Width;
      int height = WorldMapService.GetStaticGrid().Height;
      _ui.UpdateGridComplete(KotrContext.Instance.Model.World.Grid, width, height,
        WorldMapService.GetStaticGrid().BoundsUpperLeft, WorldMapService.GetOurKingdomLocation());
      _ui.UpdateTargets(PveService.GetCurrentTargets(), ResourceTilesService.GetAllResourceTiles(), ConquerableTilesService.GetAllConquerableTiles());
    }

    public Grid GetCurrentGrid()
    {
      return KotrContext.Instance.Model.World.Grid;
    }

    /// <summary>
    /// After a relocation, this returns the map to normal mode, clears the cached portal paths and
    /// reloads the chunks before playing the placement effect and refreshing targets.
    /// </summary>
    private void HandleSetTileResponse(Event evt)
    {
      _ui.Mode = WorldMapManager.MapMode.Normal;
      UIPathManager.ClearPortalPathCache();
      GetGrid();
      _ui.PlaySettlementPlacedEffect();
      _ui.UpdateTargets(PveService.GetCurrentTargets(), ResourceTilesService.GetAllResourceTiles(), ConquerableTilesService.GetAllConquerableTiles());
    }

    protected void HandleIncomingAttackNotification(Event evt)
    {
      GetLatestIncomingBattles();
    }

    public void UpdateInfoWithKingdomModel(ref KingdomInfo kingdomInfo)
    {
      // Fills the caller's object at once from settlement data. The request below fills only the
      // separate object handed to its own callback.
      SettlementService.GetOurKingdomInfo(ref kingdomInfo);

      KingdomInfoService.Request(
          KotrContext.Instance.Model.Kingdom.UserId,
          delegate(string userId, KingdomInfo info)
          {
            SettlementService.GetOurKingdomInfo(ref info);
          }, false);
    }

    protected void HandleCreateBattleResponse(Event evt)
    {
      _ui.BattleStarted();
    }

    protected void HandleCreateBattleErrorResponse(Event evt)
    {
      CreateBattleErrorResponseEvent battleErrorResponse = (CreateBattleErrorResponseEvent) evt;
    }

    /// <summary>
    /// Reached through `PveService`'s event bus, not the context handlers.
    /// </summary>
    protected void HandleCreatePveBattleResponse(Event evt)
    {
      _ui.BattleStarted();
    }
    #endregion
    #endregion

    #region Army Paths

    /// <summary>
    /// Passes the current id lists for travelling, attacking, gathering and returning commanders,
    /// all incoming attacks, and public paths; the path manager compares them with the paths it
    /// holds.
    /// </summary>
    protected void RemoveFinishedArmyPaths()
    {
      _ui.PathManager.RemoveFinishedArmyPaths(
        CommanderService.GetRosteredTravellingCommandersIds(true),
        CommanderService.GetRosteredAttackingCommandersIds(true),
        CommanderService.GetRosteredGatheringCommandersIds(true),
        CommanderService.GetRosteredReturningCommandersIds(true),
        BattleService.GetAllIncomingAttacks(false),
        WorldMapService.GetPublicPathIds());
    }

    /// <summary>
    /// Returns quietly if any service, the view or its path manager is missing. Commander ids must
    /// parse as int, or `int.Parse` throws.
    /// </summary>
    protected void AddTravellingArmyPaths(KingdomInfo ourInfo)
    {
      if(CommanderService == null || SettlementService == null || _ui == null || _ui.PathManager == null)
      {
        return;
      }
      foreach(string commanderId in
        CommanderService.GetRosteredTravellingCommandersIds(false))
      {
        Belvevik.Kotr.Model.CommanderData commanderData =
          CommanderService.GetCommander(
            int.Parse(commanderId));
        // Only travelling commanders with a pending battle get a path, because the marker needs
        // the defender's info.
        if(commanderData != null && commanderData.Commander != null &&
          commanderData.PendingBattle != null &&
          commanderData.Commander.State == CommanderState.TRAVELLING)
        {
          // The path key is the id plus the state, for example commander 42 gives `42_TRAVELLING`.
          // `UpdateMarkers` builds the same key.
          string commanderIdWithState = commanderId + "_" +
            CommanderState.TRAVELLING.ToString();

          if (_ui.PathManager.GetPath(commanderIdWithState) == null)
          {
            PathMarkerData pathMarkerData = new PathMarkerData(commanderIdWithState,
              SettlementService.GetKingdomName(), SettlementService.GetUserId());
            // The path is added only when the defender's info arrives, so it stays absent from the
            // manager until then.
            KingdomInfoService.Request(commanderData.PendingBattle.DefenderUserId,
              delegate (string userId, KingdomInfo targetInfo)
              {
                pathMarkerData.SetForTravelling(commanderData,
                  ourInfo, targetInfo);
                _ui.PathManager.AddArmyPathWithMarker(
                  commanderData.Commander.DeploymentData.Path.Points,
                  UIPath.PathType.Travelling, commanderIdWithState, pathMarkerData, false);
              }, false);
          }
        }
      }
    }

    /// <summary>
    /// Gathering paths have no marker, so they are added at once without any info lookup.
    /// </summary>
    protected void AddGatheringArmyPaths()
    {
      foreach(string commanderId in
        CommanderService.GetRosteredGatheringCommandersIds(false))
      {
        Belvevik.Kotr.Model.CommanderData commanderData =
          CommanderService.GetCommander(
            int.Parse(commanderId));
        if(commanderData != null && commanderData.Commander != null &&
          commanderData.Commander.State == CommanderState.GATHERING)
        {
          string commanderIdWithState = commanderId + "_" +
            CommanderState.GATHERING.ToString();

          if (_ui.PathManager.GetPath(commanderIdWithState) == null)
          {
            _ui.PathManager.AddArmyPathWithoutMarker(
              commanderData.Commander.DeploymentData.Path.Points,
              UIPath.PathType.Gathering, commanderIdWithState);
          }
        }
      }
    }

    protected void AddReturningArmyPaths(KingdomInfo ourInfo)
    {
      foreach(Belvevik.Kotr.Model.CommanderData commanderData in
        CommanderService.GetRosteredCommandersByState(CommanderState
          .RETURNING))
      {
        string commanderIdWithState = commanderData.Id + "_" +
          CommanderState.RETURNING.ToString();
        if (_ui.PathManager.GetPath(commanderIdWithState) == null)
        {
          PathMarkerData pathMarkerData = new PathMarkerData(commanderIdWithState,
            SettlementService.GetKingdomName(), SettlementService.GetUserId());

          // The report is looked up before the id check. An id with no matching report adds no
          // path this round, and a later update tries again because `GetPath` still returns null.
          Belvevik.Kotr.Model.BattleReport battleReport =
            BattleService.GetBattleReport(commanderData.Commander
              .DeploymentData.BattleReportId);

          if(!String.IsNullOrEmpty(commanderData.Commander
            .DeploymentData.BattleReportId))
          {
            if (battleReport != null)
            {
              // Copied to a local so that each callback keeps its own commander.
              Belvevik.Kotr.Model.CommanderData currentCommanderData =
                commanderData;
              KingdomInfoService.Request(battleReport.DefenderId,
                delegate(string userId, KingdomInfo targetInfo)
                {
                  pathMarkerData.SetForReturningFromBattle(battleReport,
                    currentCommanderData, ourInfo, targetInfo);
                  _ui.PathManager.AddArmyPathWithMarker(
                    currentCommanderData.Commander.DeploymentData.Path.Points,
                    UIPath.PathType.Returning, commanderIdWithState, pathMarkerData, false);
                }, false);

            }
          }
          else if(String.IsNullOrEmpty(commanderData.Commander.DeploymentData.BattleReportId))
          {
            // Returning without a battle needs no remote info, so the path and marker are added at
            // once.
            pathMarkerData.SetForReturningFromNoBattle(commanderData, ourInfo);
            _ui.PathManager.AddArmyPathWithMarker(
              commanderData.Commander.DeploymentData.Path.Points,
              UIPath.PathType.Returning, commanderIdWithState, pathMarkerData, false);
          }
        }
      }
    }

    protected void AddAllIncomingArmyPaths(KingdomInfo ourInfo)
    {
      // Undetected attacks are keyed by battle id, and their marker needs only the attacker's
      // info.
      List<IBattle> incomingAttacks =
        BattleService.GetUnDetectedIncomingAttacks();
      foreach(IBattle battle in incomingAttacks)
      {
        if (_ui.PathManager.GetPath(battle.Id()) == null)
        {
          PathMarkerData pathMarkerData = new PathMarkerData(battle.Id(),
            SettlementService.GetKingdomName(), SettlementService.GetUserId());

          IBattle currentBattle = battle;

          KingdomInfoService.Request(currentBattle.GetAttackerUserId(),
            delegate(string userId, KingdomInfo attackerInfo)
            {
              pathMarkerData.SetForUnDetectedIncoming(currentBattle, attackerInfo);
              _ui.PathManager.AddArmyPathWithMarker(
                currentBattle.GetPathToDefender().Points,
                UIPath.PathType.IncomingUndetected, currentBattle.Id(), pathMarkerData, false);
            }, false);
        }
      }

      // detected battles
      List<IBattle> detectedAttacks =
        BattleService.GetDetectedIncomingAttacks();
      foreach(IBattle battle in detectedAttacks)
      {
        UIPath path = _ui.PathManager.GetPath(battle.Id());
        // Read before any removal so that an open info panel stays open on the rebuilt path.
        bool isShowingInfo = _ui.PathManager.IsShowingInfo(battle.Id());

        // An attack that was drawn as undetected and is now detected has its path removed and
        // rebuilt as a detected path.
        if (path != null && path.Detected == false)
        {
          _ui.PathManager.RemovePath(battle.Id());
          path = null;
        }

        if(path == null)
        {
          PathMarkerData pathMarkerData = new PathMarkerData(battle.Id(),
            SettlementService.GetKingdomName(), SettlementService.GetUserId());

          IBattle currentBattle = battle;


          KingdomInfoService.Request(currentBattle.GetAttackerUserId(),
            delegate(string userId, KingdomInfo attackerInfo)
            {
              pathMarkerData.SetForDetectedIncoming(currentBattle, attackerInfo,
                ourInfo);
              _ui.PathManager.AddArmyPathWithMarker(
                currentBattle.GetPathToDefender().Points,
                UIPath.PathType.IncomingDetected, currentBattle.Id(), pathMarkerData,
                isShowingInfo);
            }, false);
        }
      }
    }

    protected void AddPublicArmyPaths()
    {
      foreach(PublicPath publicPath in WorldMapService.GetPublicPaths())
      {
        if(_ui.PathManager.GetPath(publicPath.UID) == null)
        {
          // The marker is built from the attacking side's kingdom info.
          string opponentId = publicPath.GetAttacker();

          PathMarkerData pathMarkerData = new PathMarkerData(publicPath.UID,
            SettlementService.GetKingdomName(), SettlementService.GetUserId());

          PublicPath currentPath = publicPath;

          KingdomInfoService.Request(opponentId,
            delegate(string userId, KingdomInfo originInfo)
            {
              pathMarkerData.SetForPublic(currentPath, originInfo);

              UIPath.PathType pType;
              // `RETURNING` maps to `PublicReturning`; every other public path type is drawn as
              // outgoing.
              if(currentPath.PathType == PublicPathType.RETURNING)
              {
                pType = UIPath.PathType.PublicReturning;
              }
              else
              {
                pType = UIPath.PathType.PublicOutgoing;
              }
              _ui.PathManager.AddArmyPathWithMarker(currentPath.Path.Points,
                pType, currentPath.UID, pathMarkerData, false);
            }, false);
        }
      }
    }

    /// <summary>
    /// Keys must match those used when the paths were added. The second argument is true only for
    /// returning commanders, and incoming markers pass whether the attack is detected.
    /// </summary>
    protected void UpdateMarkers()
    {
      foreach(Belvevik.Kotr.Model.CommanderData commanderData in
        CommanderService.GetRosteredCommandersByState(CommanderState
          .TRAVELLING))
      {
        string commanderIdWithState = commanderData.Id + "_" +
          CommanderState.TRAVELLING.ToString();
        _ui.PathManager.UpdatePathMarker(commanderIdWithState, false,
          commanderData.Commander.JourneyCompletion, commanderData.Commander.JourneyTimeLeft, false);
      }
      foreach(Belvevik.Kotr.Model.CommanderData commanderData in
        CommanderService.GetRosteredCommandersByState(CommanderState
          .ATTACKING))
      {
        string commanderIdWithState = commanderData.Id + "_" +
          CommanderState.ATTACKING.ToString();
        _ui.PathManager.UpdatePathMarker(commanderIdWithState, false,
          commanderData.Commander.JourneyCompletion, commanderData.Commander.JourneyTimeLeft, false);
      }
      foreach(Belvevik.Kotr.Model.CommanderData commanderData in
        CommanderService.GetRosteredCommandersByState(CommanderState
          .RETURNING))
      {
        string commanderIdWithState = commanderData.Id + "_" +
          CommanderState.RETURNING.ToString();
        _ui.PathManager.UpdatePathMarker(commanderIdWithState, true,
          commanderData.Commander.JourneyCompletion, commanderData.Commander.JourneyTimeLeft, false);
      }

      // incoming
      foreach(IBattle battle in BattleService.GetAllIncomingAttacks(false))
      {
        _ui.PathManager.UpdatePathMarker(battle.Id(), false, battle.GetTravelProgress(),
          battle.GetTravelTimeRemaining(), battle.IsDetected());
      }

      // public
      foreach(PublicPath publicPath in WorldMapService.GetPublicPaths())
      {
        // Public paths pass `MillisUntilArrival` as their remaining time.
        _ui.PathManager.UpdatePathMarker(publicPath.UID, false, publicPath.JourneyCompletion,
          publicPath.MillisUntilArrival, false);
      }
    }

    /// <summary>
    /// Runs from `InitUI` and from the view's path update callback. Our info is read once and
    /// shared by all adders.
    /// </summary>
    protected void OnUpdatePaths()
    {

      var ourInfo = new KingdomInfo();
      SettlementService.GetOurKingdomInfo(ref ourInfo);
      if(_ui != null)
      {
        // Reconciliation needs a ready path finder. Removal comes before additions, and markers
        // come last so that synchronously added paths are updated in the same pass.
        if (_ui.PathManager != null && _ui.PathManager.PathFinderReady)
        {
          RemoveFinishedArmyPaths();
          AddTravellingArmyPaths(ourInfo);
          AddGatheringArmyPaths();
          AddReturningArmyPaths(ourInfo);
          AddAllIncomingArmyPaths(ourInfo);
          AddPublicArmyPaths();
          UpdateMarkers();
          _ui.PathsUpdated();
        }
        // The tile manager's armies are refreshed whenever both managers exist, even if the path
        // finder is not ready.
        if(_ui.TileManager != null && _ui.PathManager != null)
         _ui.TileManager.UpdateArmies(_ui.PathManager.GetAllArmyPaths());
      }
    }
    #endregion Army Paths

    protected void OnUpdateAlliance()
    {
      string allianceId = KotrContext.Instance.Model.Kingdom.Alliance;
      // Without an alliance, the shared own-alliance id on `DigitKingdomTile` is cleared;
      // otherwise alliance info is requested with forcing on.
      if (allianceId != null)
      {
        AllianceInfoService.Request(allianceId, AllianceInfoCallback,  true);
      }
      else
      {
        DigitKingdomTile.ownAllianceId = null;
      }
    }

    /// <summary>
    /// A null info is ignored.
    /// </summary>
    private void AllianceInfoCallback(string allianceId, AllianceInfo info)
    {
      if (info == null)
      {
        return;
      }

      // Members and pending members are handled the same way, and empty ids are skipped. Each
      // kingdom is marked with the alliance on the client side and redrawn only if its chunk is
      // loaded and a tile exists at its position. The cast expects that tile to be a
      // `DigitKingdomTile`.
      foreach (string userId in info.Members)
      {
        if( String.IsNullOrEmpty(userId) )
        {
          continue;
        }
        KingdomInfoService.Request(userId,
          delegate(string userId2, KingdomInfo kingdomInfo)
          {
            kingdomInfo.SetClientSideAlliance(allianceId);
            MapPoint point = kingdomInfo.Position;
            UITileChunk chunk = _ui.TileManager.GetChunk(point.X, point.Y);
            if (chunk != null)
            {
              DigitKingdomTile tile = (DigitKingdomTile)chunk.GetTile(point);
              if (tile != null)
              {
                tile.KingdomInfoRecievedCallback(userId2, kingdomInfo);
              }
            }
          }, false);
      }

      foreach (string userId in info.PendingMembers)
      {
        if( String.IsNullOrEmpty(userId) )
        {
          continue;
        }
        KingdomInfoService.Request(userId,
          delegate(string userId2, KingdomInfo kingdomInfo)
          {
            kingdomInfo.SetClientSideAlliance(allianceId);
            MapPoint point = kingdomInfo.Position;
            UITileChunk chunk = _ui.TileManager.GetChunk(point.X, point.Y);
            if (chunk != null)
            {
              DigitKingdomTile tile = (DigitKingdomTile)chunk.GetTile(point);
              if (tile != null)
              {
                tile.KingdomInfoRecievedCallback(userId2, kingdomInfo);
              }
            }
          }, false);
      }

      //show alliance influence
      DigitKingdomTile.ShowAllianceInfluence(allianceId, info);
    }
  }
}
