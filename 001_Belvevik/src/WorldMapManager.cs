using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.Pve;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;

/// <summary>
/// Runs the world map scene: it owns the pan and zoom control, the tile manager that draws the
/// grid around the shown realm, the path manager that draws armies on the move, and the radial
/// menus and attack screens a tapped tile opens. Its mediator feeds it the map services' state.
/// </summary>
public class WorldMapManager : MediatedUi
{
	public const string SHOW_HOME_CMD = "show_home";
	public const string SHOW_MAP_POINT_CMD = "show_map_point";
	public const string TRACK_ON_PATH_CMD = "track_on_path";
	public const string OPEN_ATTACK_SCREEN_CMD = "open_attack_screen";

	public enum MapMode
	{
		Normal,
		MovingKingdom
	}

	public enum AttackTargetType
	{
		KingdomAttack,
		PveAttack,
		TileAttack,
		ShrineAttack
	}

	public delegate void OnRelocateKingdomTile(MapPoint location);
	public delegate void OnTileSelected(MapPoint location);
	public delegate void OnUpdatePaths();
	public delegate void OnUpdateAlliance();
	public delegate void MapLocationAllowed();

	/// <summary>
	/// Raised in moving mode when the tapped tile is a place the kingdom may move to.
	/// </summary>
	public event MapLocationAllowed MapLocationAllowedCallback;

	// The scene's UI root, which the pan and zoom control scales by.
	[SerializeField]
	private UIRoot _uiRoot;
	[SerializeField]
	private MapTouchCapture _mapControl;
	[SerializeField]
	private Camera _mapCamera;
	[SerializeField]
	private RemoteKingdomRadialMediatedUI _remoteKingdomRadial;
	[SerializeField]
	private UserKingdomRadialMediatedUI _userKingdomRadial;
	[SerializeField]
	private WatchTowerManager _watchTowerManager;
	[SerializeField]
	private RealmTowerClick _towerClick;
	[SerializeField]
	private GameObject _pathTilesGroup;
	[SerializeField]
	private GameObject _settlementPlacedEffect;
	[SerializeField]
	private UILabel _effectNotificationLabel;
	[SerializeField]
	private MeshFilter _meshFilter;
	[SerializeField]
	private MeshFilter _openTileMeshFilter;
	[SerializeField]
	private MeshFilter _borderMeshFilter;
	[SerializeField]
	private UIAtlas _tileAtlas;
	[SerializeField]
	private UIAtlas _mapAtlas;
	[SerializeField]
	private UIAtlas _sigilAtlas;
	public Material _fontMaterial;
	public Material _lineMaterial;
	public Material _influenceMaterial;
	public Material _particleAdditiveMaterial;
	public List<MeshRenderer> _dynamicTileRenderers = new List<MeshRenderer>();
	public float _tileWidthPX = 128f;
	public float _tileHeightPX = 128f;

	private static Grid s_currentGrid;

	private MapMode _mode = MapMode.Normal;
	private string _userId;
	private MapPoint _relocateTarget;
	private string _pendingTrackPath;
	private MapPoint _pendingAttackLocation;
	private Dictionary<AttackTargetType, MapPoint> _attackTargets = new Dictionary<AttackTargetType, MapPoint>();
	private IUIStateManager _stateManager;

	private OnRelocateKingdomTile _onRelocateKingdomTile;
	private OnTileSelected _onTileSelected;
	private OnUpdatePaths _onUpdatePaths;
	private OnUpdateAlliance _onUpdateAlliance;

	public UIPathManager PathManager { get; private set; }
	public UITileManager TileManager { get; private set; }
	public MapPoint MyLocationPoint { get; private set; }
	public MapPoint MyRegion { get; private set; }

	private WorldMapMediator Mediator
	{
		get { return (WorldMapMediator)_mediator; }
	}

	public MapMode Mode
	{
		get { return _mode; }
		set
		{
			_mode = value;
			_relocateTarget = null;
			DismissRadials();
		}
	}

	/// <summary>
	/// True when the point lies inside the grid of the realm shown now.
	/// </summary>
	public static bool IsPointInCurrentGrid(MapPoint point)
	{
		return s_currentGrid != null && point != null
			&& point.X >= s_currentGrid.BoundsUpperLeft.X && point.X < s_currentGrid.BoundsLowerRight.X
			&& point.Y >= s_currentGrid.BoundsUpperLeft.Y && point.Y < s_currentGrid.BoundsLowerRight.Y;
	}

	#region scene set-up
	protected override void Awoken()
	{
		base.Awoken();
		// What the scene file holds: the names and tags the map's widgets look their parts up by.
		gameObject.name = "MapPanel (WorldMapManager)";
		gameObject.tag = "MapManager";
		_mapControl.gameObject.tag = "BackgroundTouch";
		_watchTowerManager.gameObject.tag = "WatchTower";
		_mapCamera.name = "CameraMap";
		_mapControl._mapManager = this;
		_mapControl.TileClickHandler += SelectTile;

		_stateManager = ClientSingleton.Instance.UIStateManager;
		_stateManager.SceneComponents["Camera"] = _mapCamera;
		_stateManager.SceneComponents["CameraController"] = _mapControl;
		_stateManager.SceneComponents["WorldMapManager"] = this;
		_stateManager.SceneComponents["MapCommanderBar"] = GameObject.FindGameObjectWithTag("WorldCommanderRow").GetComponent<HudCommandersBar>();

		DigitKingdomTile.InfluenceMaterial = _influenceMaterial;
		DigitBaseTile.ParticleAdditiveMaterial = _particleAdditiveMaterial;
	}

	/// <summary>
	/// Opens on the tile the scene was asked to show ("goto"), or on our kingdom, and carries out
	/// the scene's command once the grid is there.
	/// </summary>
	private void Start()
	{
		TransitionManager transitions = ClientSingleton.Instance.TransitionManager;
		string command = (string)transitions.GetSceneArg("command");
		MapPoint target = transitions.GetSceneArg("goto") as MapPoint;
		if (command == TRACK_ON_PATH_CMD)
		{
			_pendingTrackPath = (string)transitions.GetSceneArg("trackpath");
		}
		else if (command == OPEN_ATTACK_SCREEN_CMD)
		{
			_pendingAttackLocation = target;
		}

		_mediator = new WorldMapMediator(this);
		Mediator.InitialGridSetup(target);
		UpdateInterval = 1f;
		ClientSingleton.Instance.TutorialManager.RegisterTransformRoot(transform);
	}

	private void Update()
	{
		if (TileManager != null)
		{
			TileManager.Update();
		}
	}

	protected override void OnDestroy()
	{
		_mapControl.TileClickHandler -= SelectTile;
		if (TileManager != null)
		{
			TileManager.RemoveCoroutines();
		}
		if (PathManager != null)
		{
			PathManager.ClearAllPaths();
		}
		s_currentGrid = null;
		base.OnDestroy();
	}

	public void CreatePathManager()
	{
		if (PathManager == null)
		{
			PathManager = new UIPathManager(this, _pathTilesGroup, _mapControl, _lineMaterial, _tileWidthPX, _tileHeightPX, _watchTowerManager);
		}
	}

	public void InitFromModel(string userId, string raceId, Grid grid, MapPoint ourLocation, MapPoint ourRegion)
	{
		_userId = userId;
		MyLocationPoint = ourLocation;
		MyRegion = ourRegion;
		ShowGrid(grid);
		TileManager = new UITileManager(this, _dynamicTileRenderers, _fontMaterial, _tileAtlas, _mapAtlas, _sigilAtlas, _meshFilter, _openTileMeshFilter, _borderMeshFilter, _mapControl, _tileWidthPX, _tileHeightPX);
		TileManager.UpdateGrid(grid);
	}

	/// <summary>
	/// Another realm's grid arrived: the map is set up for it and redrawn from scratch.
	/// </summary>
	public void OnRegionChanged(Grid grid, MapPoint ourLocation)
	{
		MyLocationPoint = ourLocation;
		ShowGrid(grid);
		DismissRadials();
		PathManager.ClearAllPaths();
		TileManager.ClearChunks();
		TileManager.ClearMeshes();
		TileManager.UpdateGrid(grid);
		if (grid.Region == MyRegion)
		{
			PathManager.PopulatePathfindingMatrix(grid, ourLocation);
		}
	}

	private void ShowGrid(Grid grid)
	{
		s_currentGrid = grid;
		_mapControl.SetupForGrid(grid.Width, grid.Height, grid.BoundsUpperLeft.X, grid.BoundsUpperLeft.Y, _tileWidthPX, _tileHeightPX);
	}

	/// <summary>
	/// The realm's dynamic grid (kingdoms, camps, held tiles) arrived; tiles can be drawn from now on.
	/// </summary>
	public void UpdateGridComplete(Grid grid, int width, int height, MapPoint upperLeft, MapPoint ourLocation)
	{
		MyLocationPoint = ourLocation;
		TileManager.Ready = true;
		TileManager.UpdateGrid(grid);
		if (_pendingAttackLocation != null && IsPointInCurrentGrid(_pendingAttackLocation))
		{
			MapPoint location = _pendingAttackLocation;
			_pendingAttackLocation = null;
			OpenAttackScreen(null, location);
		}
	}

	public void UpdateTargets(List<Target> pveTargets, List<ResourceTile> resourceTiles, List<ConquerableTile> conquerableTiles)
	{
		if (TileManager != null)
		{
			TileManager.UpdateTargets(pveTargets, resourceTiles, conquerableTiles);
		}
	}
	#endregion

	#region mediator hooks
	public void SetRelocateKingdomTileHandler(OnRelocateKingdomTile handler, bool remove)
	{
		_onRelocateKingdomTile -= handler;
		if (!remove)
		{
			_onRelocateKingdomTile += handler;
		}
	}

	public void SetOnTileSelectedHandler(OnTileSelected handler, bool remove)
	{
		_onTileSelected -= handler;
		if (!remove)
		{
			_onTileSelected += handler;
		}
	}

	public void SetOnUpdatePathsHandler(OnUpdatePaths handler, bool remove)
	{
		_onUpdatePaths -= handler;
		if (!remove)
		{
			_onUpdatePaths += handler;
		}
	}

	public void SetOnUpdateAllianceHandler(OnUpdateAlliance handler, bool remove)
	{
		_onUpdateAlliance -= handler;
		if (!remove)
		{
			_onUpdateAlliance += handler;
		}
	}

	/// <summary>
	/// Each second the paths and the player's alliance are brought up to date, besides the
	/// mediator's own periodic work.
	/// </summary>
	protected override void PeriodicUpdate()
	{
		base.PeriodicUpdate();
		if (_onUpdatePaths != null)
		{
			_onUpdatePaths();
		}
		if (_onUpdateAlliance != null)
		{
			_onUpdateAlliance();
		}
	}

	public string GetUserId()
	{
		return _userId ?? Mediator.GetUserId();
	}

	public void RequestKingdomInfo(string userId, InfoRecievedCallback<KingdomInfo> callback, bool force = false)
	{
		Mediator.RequestKingdomInfo(userId, callback, force);
	}

	public void RequestShrineInfo(string CID, InfoRecievedCallback<ShrineInfo> callback)
	{
		IInfoService<ShrineInfo> shrineInfoService = (IInfoService<ShrineInfo>)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.SHRINE_INFO_SERVICE);
		shrineInfoService.Request(CID, callback, false);
	}

	public void UpdateInfoWithKingdomModel(ref KingdomInfo kingdomInfo)
	{
		Mediator.UpdateInfoWithKingdomModel(ref kingdomInfo);
	}

	public void ForceRefreshCurrentResourceTiles()
	{
		Mediator.ForceRefreshCurrentResourceTiles();
	}

	public void GetGrid(bool movePan)
	{
		Mediator.GetGrid(movePan);
	}

	public MapPoint GetStaticGrifBoundsUpperLeft()
	{
		return s_currentGrid.BoundsUpperLeft;
	}

	public MapPoint GetStaticGrifBoundsLowerRight()
	{
		return s_currentGrid.BoundsLowerRight;
	}

	public RealmTowerClick GetTowerClick()
	{
		return _towerClick;
	}

	/// <summary>
	/// Puts the tower's click area over the tower tile.
	/// </summary>
	public void SetTowerClickColliders(MapPoint towerPoint)
	{
		_towerClick.transform.localPosition = new Vector3(towerPoint.X * _tileWidthPX, -towerPoint.Y * _tileHeightPX, 0);
	}
	#endregion

	#region pan and zoom
	public float GetZoom()
	{
		return _mapControl.GetZoom();
	}

	public Vector2 GetZoomCorrectedPanPosition()
	{
		return _mapControl.GetPanPosition() / _mapControl.GetZoom();
	}

	public void SetPanPosition(Vector2 position)
	{
		_mapControl.SetPanPosition(position);
	}

	public Rect GetTileSpaceRect()
	{
		return _mapControl.GetTileSpaceRect();
	}

	public void PanToTile(int x, int y)
	{
		_mapControl.PanToTilePos(x, y);
	}

	/// <summary>
	/// Pans to a tile of any realm; a tile of another realm loads that realm first.
	/// </summary>
	public void PanToAnyRealmTile(MapPoint point)
	{
		if (point == null)
		{
			return;
		}
		if (IsPointInCurrentGrid(point))
		{
			PanToTile(point.X, point.Y);
		}
		else
		{
			Mediator.GoThroughPortal(ConvertToRealmPoint(point), point);
		}
	}

	/// <summary>
	/// r is the realm's index among the open realms, x and y the tile within it.
	/// </summary>
	public void PanToRealmTile(int r, int x, int y)
	{
		List<MapPoint> realms = Mediator.GetOpenRegions();
		if (r < 0 || r >= realms.Count)
		{
			return;
		}
		int size = GetRealmSize();
		PanToAnyRealmTile(new MapPoint(realms[r].X * size + x, realms[r].Y * size + y));
	}

	public void PanHome()
	{
		if (IsPointInCurrentGrid(MyLocationPoint))
		{
			PanToTile(MyLocationPoint.X, MyLocationPoint.Y);
		}
		else
		{
			Mediator.GetHomeStaticGrid();
		}
	}

	public MapPoint ConvertToRealmPoint(MapPoint point)
	{
		return Mediator.ConvertToRealmPoint(point);
	}

	/// <summary>
	/// The realm's index among the open realms, or -1.
	/// </summary>
	public int ConvertRealmPointToIndex(MapPoint realmPoint)
	{
		return Mediator.GetOpenRegions().IndexOf(realmPoint);
	}

	public int GetRealmSize()
	{
		return Mediator.GetRealmSize();
	}
	#endregion

	#region tiles and menus
	/// <summary>
	/// A tap on the map: in moving mode it picks the kingdom's new place, otherwise it goes to the
	/// mediator, which opens the tile's menu.
	/// </summary>
	public void SelectTile(MapPoint location)
	{
		if (_mode == MapMode.MovingKingdom)
		{
			if (TileManager != null && TileManager.IsPositionEmpty(location.X, location.Y))
			{
				_relocateTarget = location;
				if (MapLocationAllowedCallback != null)
				{
					MapLocationAllowedCallback();
				}
			}
			return;
		}
		DismissRadials();
		if (_onTileSelected != null)
		{
			_onTileSelected(location);
		}
	}

	public void OnConfirmMoveKingdom()
	{
		if (_relocateTarget != null && _onRelocateKingdomTile != null)
		{
			_onRelocateKingdomTile(_relocateTarget);
		}
	}

	public long GetMoveSettlementCooldown()
	{
		return KotrContext.Instance.Model.Kingdom.LastMovedCooldownRemaining;
	}

	/// <summary>
	/// True while any commander is travelling, gathering, attacking or returning.
	/// </summary>
	public bool HaveCommandersAwayFromKingdom()
	{
		ICommanderService commanders = (ICommanderService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.COMMANDER_SERVICE);
		return commanders.GetRosteredTravellingCommandersIds(false).Count > 0
			|| commanders.GetRosteredGatheringCommandersIds(false).Count > 0
			|| commanders.GetRosteredAttackingCommandersIds(false).Count > 0
			|| commanders.GetRosteredReturningCommandersIds(false).Count > 0;
	}

	public void ShowSelfRadialMenu(MapPoint location, string userId, string kingdomName, int level, int watchTowerLevel, bool shielded)
	{
		PlaceMenu(_userKingdomRadial.transform, location);
		MapPoint realm = ConvertToRealmPoint(location);
		int size = GetRealmSize();
		_userKingdomRadial.SetKingdomInformation(userId, kingdomName, level, watchTowerLevel, shielded, ConvertRealmPointToIndex(realm), location.X - realm.X * size, location.Y - realm.Y * size);
		_userKingdomRadial.SetMenuVisible(true);
		_userKingdomRadial.ShowHideRadialMenu(true);
	}

	public void ShowEnemyRadialMenu(MapPoint location, bool inRange, bool inLevelRange, string userId, string kingdomName, int level, bool shielded)
	{
		PlanPathTo(AttackTargetType.KingdomAttack, location);
		PlaceMenu(_remoteKingdomRadial.transform, location);
		MapPoint realm = ConvertToRealmPoint(location);
		int size = GetRealmSize();
		float distance = Vector2.Distance(new Vector2(MyLocationPoint.X, MyLocationPoint.Y), new Vector2(location.X, location.Y));
		_remoteKingdomRadial.SetKingdomInformation(userId, kingdomName, level, distance, inRange, inLevelRange, shielded, ConvertRealmPointToIndex(realm), location.X - realm.X * size, location.Y - realm.Y * size);
		_remoteKingdomRadial.SetMenuVisible(true);
		_remoteKingdomRadial.ShowHideRadialMenu(true);
	}

	/// <summary>
	/// A camp in range opens the attack screen for it; one out of range tells why it cannot.
	/// </summary>
	public void ShowPveAttackMenu(MapPoint location, bool inRange, bool canAttack, Target target)
	{
		if (!CanReach(inRange, canAttack))
		{
			return;
		}
		PlanPathTo(AttackTargetType.PveAttack, location);
		string name = L10NUtils.Localize("map_pve_camp_name");
		OpenScreen("SendPVEAttackScreen", this, location, name, target.Level, (int)target.ResourceType, GetTravelPath(AttackTargetType.PveAttack));
	}

	public void ShowResourceTileAttackMenu(MapPoint location, bool inRange, bool canAttack, ResourceTile tile)
	{
		if (!CanReach(inRange, canAttack))
		{
			return;
		}
		PlanPathTo(AttackTargetType.TileAttack, location);
		string name = L10NUtils.Localize("send_attack_" + tile.Type + "_resource");
		OpenScreen("SendTileAttackScreen", this, location, name, tile.Level, (int)tile.Type, GetTravelPath(AttackTargetType.TileAttack));
	}

	/// <summary>
	/// isShrine is false for the realm tower's tiles, which open the screen in tower mode.
	/// </summary>
	public void ShowShrineTileAttackMenu(MapPoint location, bool inRange, bool canAttack, ConquerableTile tile, bool isShrine)
	{
		if (!CanReach(inRange, canAttack))
		{
			return;
		}
		PlanPathTo(AttackTargetType.ShrineAttack, location);
		OpenScreen("ShrineAttackScreen", this, tile, tile.CID, GetTravelPath(AttackTargetType.ShrineAttack), !isShrine);
	}

	public void ShowNoRadialMenu(MapPoint location)
	{
		DismissRadials();
	}

	private bool CanReach(bool inRange, bool canAttack)
	{
		if (!inRange || !canAttack)
		{
			Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("map_cannot_attack"), L10NUtils.Localize(inRange ? "map_level_out_of_range" : "map_distance_out_of_range"));
			return false;
		}
		return true;
	}

	private void OpenScreen(string screen, params object[] args)
	{
		GameObject go = _stateManager.InstantiateUI(screen, args);
		_stateManager.ShowUI(go);
	}

	private void PlaceMenu(Transform menu, MapPoint location)
	{
		menu.localPosition = new Vector3(location.X * _tileWidthPX, -location.Y * _tileHeightPX, menu.localPosition.z);
	}

	public void DismissRadials()
	{
		if (_remoteKingdomRadial.GetMenu() != null)
		{
			_remoteKingdomRadial.ShowHideRadialMenu(false);
		}
		if (_userKingdomRadial.GetMenu() != null)
		{
			_userKingdomRadial.ShowHideRadialMenu(false);
		}
	}

	/// <summary>
	/// Opens the attack screen on a kingdom: the kingdom's menu is shown as for a tap and opens
	/// the screen as soon as it has appeared.
	/// </summary>
	public void OpenAttackScreen(string targetId, MapPoint location)
	{
		if (!IsPointInCurrentGrid(location))
		{
			_pendingAttackLocation = location;
			PanToAnyRealmTile(location);
			return;
		}
		PanToTile(location.X, location.Y);
		((RemoteKingdomRadialMenu)_remoteKingdomRadial.GetMenu()).OpenAttackScreenOnAppear = true;
		SelectTile(location);
	}

	public Target GetFirstPVETargetOfLevel(int level)
	{
		return TileManager != null ? TileManager.GetFirstPVETargetOfLevel(level) : null;
	}

	public void PlaySettlementPlacedEffect()
	{
		_settlementPlacedEffect.transform.localPosition = new Vector3(MyLocationPoint.X * _tileWidthPX, -MyLocationPoint.Y * _tileHeightPX, 0);
		_settlementPlacedEffect.SetActive(true);
	}

	/// <summary>
	/// Shows a notice over the map for some seconds.
	/// </summary>
	public void ShowEffectNotification(string text, float seconds)
	{
		_effectNotificationLabel.text = text;
		_effectNotificationLabel.gameObject.SetActive(true);
		CancelInvoke("HideEffectNotification");
		Invoke("HideEffectNotification", seconds);
	}

	private void HideEffectNotification()
	{
		_effectNotificationLabel.gameObject.SetActive(false);
	}
	#endregion

	#region paths
	/// <summary>
	/// Remembers the target of a menu of that kind and draws the planned route to it; the attack
	/// screens clear the route when they close.
	/// </summary>
	private void PlanPathTo(AttackTargetType type, MapPoint location)
	{
		_attackTargets[type] = location;
		if (PathManager != null)
		{
			PathManager.CreatePlanningPathToTarget(location, null);
		}
	}

	/// <summary>
	/// The route from our kingdom to the target of the last menu of that kind.
	/// </summary>
	public TravelPath GetTravelPath(AttackTargetType type)
	{
		MapPoint target;
		if (PathManager == null || !_attackTargets.TryGetValue(type, out target))
		{
			return null;
		}
		return PathManager.GetTravelPathFromPoint(target);
	}

	public void ClearPlannedPath()
	{
		if (PathManager != null)
		{
			PathManager.ClearPlannedPath();
		}
	}

	public void BattleStarted()
	{
		ClearPlannedPath();
		DismissRadials();
		if (_onUpdatePaths != null)
		{
			_onUpdatePaths();
		}
	}

	/// <summary>
	/// Drops the paths of a commander that came home.
	/// </summary>
	public void ArmyReturned(string commanderId)
	{
		if (PathManager == null)
		{
			return;
		}
		foreach (string pathId in new List<string>(PathManager.GetAllArmyPaths().Keys))
		{
			if (pathId.StartsWith(commanderId + "_"))
			{
				PathManager.RemovePath(pathId);
			}
		}
	}

	/// <summary>
	/// A path the scene was asked to follow is followed once it is drawn.
	/// </summary>
	public void PathsUpdated()
	{
		if (_pendingTrackPath != null && PathManager.GetPath(_pendingTrackPath) != null)
		{
			string pathId = _pendingTrackPath;
			_pendingTrackPath = null;
			TrackPath(pathId);
		}
	}

	/// <summary>
	/// Follows the path's marker with the camera and opens its info.
	/// </summary>
	public void TrackPath(string pathId)
	{
		UIPath path = PathManager != null ? PathManager.GetPath(pathId) : null;
		if (path == null || path.GetMarker() == null)
		{
			_pendingTrackPath = pathId;
			return;
		}
		_mapControl.TrackObject(path.GetMarker().gameObject);
		PathManager.ShowInfo(path.GetMarker().gameObject);
	}
	#endregion
}
