using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.Pve;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.View.WorldMap;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;

public class UITileManager
{
	/// <summary>
	/// Added to the tile counts across and down in UpdateTileSpaceRect, so the computed rect
	/// reaches past the screen edges; a screen that fits 10 tiles across yields 12.
	/// </summary>
	private const int ExtraTiles = 2;

	/// <summary>
	/// Set by UpdateGrid and indexed without null checks by IsPositionEmpty, chunk population and
	/// the mesh builders, so UpdateGrid has to run before any of those paths.
	/// </summary>
	private Grid _grid;

	private PanZoom _mapControl;

	private float _tileWidthPX;

	private float _tileHeightPX;

	/// <summary>
	/// Half of one tile's pixel size, used in CreateTerrainMesh to offset each quad's four corners
	/// from the tile's anchor point. For a 100x50 tile it is (50, 25).
	/// </summary>
	private Vector2 _halfTileVector = Vector2.zero;

	// track the currently shown tiles
	private List<Target> _pveTargets = new List<Target>();

	/// <summary>
	/// Previous resource list, used as the old side of the diff in UpdateTargets and replaced by a
	/// copy of the incoming list on each call.
	/// </summary>
	private List<ResourceTile> _resourceTiles = new List<ResourceTile>();

	/// <summary>
	/// Previous conquerable list, used as the old side of the shrine diff in UpdateTargets.
	/// </summary>
	private List<ConquerableTile> _shrineTiles = new List<ConquerableTile>();

	/// <summary>
	/// One marker per path. UpdateArmies reconciles the keys against the incoming paths, and Update
	/// passes the whole dictionary to DrawChunks each frame.
	/// </summary>
	private Dictionary<UIPath, DigitArmyMarker> _armyPaths = new Dictionary<UIPath, DigitArmyMarker>();

	/// <summary>
	/// While true, UpdateChunks skips portal tiles with a continue when it fills a new chunk.
	/// </summary>
	private bool _showPortals = true;
	
	/// <summary>
	/// Maps a sprite name to its UV rect in texture coordinates. It is built once in the
	/// constructor from every mesh group's atlas, and CreateTerrainMesh looks tiles up by Id + "_"
	/// + Variation.
	/// </summary>
	private Dictionary<string, Rect> _tileUVs = null;
	
	/// <summary>
	/// Positions of the current PVE targets. IsPositionEmpty reports these positions as occupied,
	/// and CreateOpenTilesMesh leaves them out.
	/// </summary>
	private HashSet<MapPoint> _pveTilePositionSet = new HashSet<MapPoint>();

	/// <summary>
	/// Positions of the current resource tiles, kept up to date and used the same way as the PVE
	/// position set.
	/// </summary>
	private HashSet<MapPoint> _resourceTilePositionSet = new HashSet<MapPoint>();

	/// <summary>
	/// Ids (top-left tile) of the mesh blocks last combined. ShowTileMeshes compares against them,
	/// and ClearNonShowingMeshes keeps only cached meshes listed here.
	/// </summary>
	private List<MapPoint> _terrainMeshesShowing = new List<MapPoint>();

	/// <summary>
	/// Reused rect, recomputed in full on every UpdateTileSpaceRect call.
	/// </summary>
	private MapRect _tileCoordinateSpaceRect;

	/// <summary>
	/// Last rect handled by ShowInteractiveTiles. An identical rect is skipped unless the update is
	/// forced.
	/// </summary>
	private MapRect _previousVisbleRect;

	/// <summary>
	/// Decides whether ShowTileMeshes also combines the OPEN_TILE group.
	/// </summary>
	private bool _showEmptyTiles;

	/// <summary>
	/// Holds exactly two groups, ENVIRONMENT and OPEN_TILE, created in the constructor. Each one
	/// pairs a MeshFilter and an atlas with a cache of block meshes keyed by id.
	/// </summary>
	private Dictionary<MeshGroup.MeshGroupType, MeshGroup> _meshGroups;
	
	/// <summary>
	/// Its font material and atlases are handed to every tile and marker built here, and Update
	/// calls its DrawChunks each frame.
	/// </summary>
	private DynamicTileRender _DynamicTileRenderer;

	private WorldMapManager _worldMapManager;

	/// <summary>
	/// Guards the four refresh coroutines. The first UpdateTileSpaceRect sets it and starts them;
	/// RemoveCoroutines clears it, and each loop then exits at its next check.
	/// </summary>
	private bool _periodicRefreshStarted = false;

	private float RefreshPlayerTileTimeout = 1f; // 1 second update pos of player kingdom icon
	private float VisibleChunksRefreshTimeout = 5f; // 5 seconds update kingdom tiles in view
	private float RefreshGridTimeout = 60f; // 60 seconds update tiles and kingdom list
	
	/// <summary>
	/// Single tile object for the player's own kingdom. It is created lazily, reused in whichever
	/// chunk holds the kingdom, and moved by RefreshOurKingdomData.
	/// </summary>
	private DigitKingdomTile _playerKingdomTile;
	
	/// <summary>
	/// Filled by UpdateInfoWithKingdomModel and passed straight to callbacks of the player's own
	/// tiles instead of issuing a network request.
	/// </summary>
	private KingdomInfo _playerKingdomInfo = new KingdomInfo();
	
	private string _userId;
	
	/// <summary>
	/// Chunks are 25x25 tile squares, identified by their origin rounded down to a multiple of 25.
	/// </summary>
	const int ChunkSize = 25;
	
	/// <summary>
	/// Replaced by UpdateChunks. It stays null until the first visible pass, and until then Update
	/// draws nothing.
	/// </summary>
	List<UITileChunk> lastVisibleChunks;
	
	MapRect _visibleRect;
	
	/// <summary>
	/// The mesh groups have to be filled before CreateTileUVDictionary runs, because that method
	/// walks them to collect sprites.
	/// </summary>
	public UITileManager(WorldMapManager worldMapManager, List<MeshRenderer> dynamicTileMeshRenderers, Material fontMat, UIAtlas tileAtlas, UIAtlas mapAtlas, UIAtlas sigilAtlas, MeshFilter meshFilter, MeshFilter openTileMeshFilter, MeshFilter borderMeshFilter, PanZoom mapControl, float tileWidthPX, float tileHeightPX)
	{
		_worldMapManager = worldMapManager;
		// Cached so tile owners can be compared against the current user without asking the
		// manager again.
		_userId = _worldMapManager.GetUserId();
		
		_DynamicTileRenderer = new DynamicTileRender(dynamicTileMeshRenderers, 1000, fontMat, mapAtlas, sigilAtlas);

		_meshGroups = new Dictionary<MeshGroup.MeshGroupType, MeshGroup>(MeshGroup.GroupTypeCount);
		_meshGroups.Add(MeshGroup.MeshGroupType.ENVIRONMENT, new MeshGroup(meshFilter, tileAtlas, MeshGroup.MeshGroupType.ENVIRONMENT));
		_meshGroups.Add(MeshGroup.MeshGroupType.OPEN_TILE, new MeshGroup(openTileMeshFilter, mapAtlas, MeshGroup.MeshGroupType.OPEN_TILE));

		_mapControl = mapControl;
		_tileWidthPX = tileWidthPX;
		_tileHeightPX = tileHeightPX;
		_halfTileVector = new Vector2(_tileWidthPX * .5f, _tileHeightPX * .5f);
		
		// Every pan or zoom change recomputes the visible rect without forcing, so tiles are
		// rebuilt only when the rect actually changes.
		_mapControl.OnLateChange += PositionOrZoomChanged;
		
		// Zero rects give the first comparison in ShowInteractiveTiles something to compare
		// against.
		_tileCoordinateSpaceRect = new MapRect(0, 0, 0, 0);
		_previousVisbleRect = new MapRect(0,0,0,0);
		
		CreateTileUVDictionary();
	}
	

	/// <summary>
	/// Finalizer: detaches from the pan/zoom event, stops the refresh loops through the flag, then
	/// empties and drops every collection and reference.
	/// </summary>
	~UITileManager(){
		if (!object.ReferenceEquals(_mapControl, null))
		{
			_mapControl.OnLateChange -= PositionOrZoomChanged;
			_mapControl = null;
		}

		// Clearing the flag lets each running refresh coroutine leave its loop at the next
		// condition check.
		RemoveCoroutines ();

		if (_pveTargets != null)
		{
			_pveTargets.Clear();
			_pveTargets = null;
		}
		if (_resourceTiles != null)
		{
			_resourceTiles.Clear();
			_resourceTiles = null;
		}
		if (_shrineTiles != null)
		{
			_shrineTiles.Clear();
			_shrineTiles = null;
		}
		if (_armyPaths != null)
		{
			_armyPaths.Clear();
			_armyPaths = null;
		}
		if (_tileUVs != null)
		{
			_tileUVs.Clear();
			_tileUVs = null;
		}

		if (_pveTilePositionSet != null)
		{
			_pveTilePositionSet.Clear();
			_pveTilePositionSet = null;
		}
		if (_resourceTilePositionSet != null)
		{
			_resourceTilePositionSet.Clear();
			_resourceTilePositionSet = null;
		}
		if (_terrainMeshesShowing != null)
		{
			_terrainMeshesShowing.Clear();
			_terrainMeshesShowing = null;
		}

		if (_meshGroups != null)
		{
			_meshGroups.Clear();
			_meshGroups = null;
		}
		if (_chunks != null)
		{
			_chunks.Clear();
			_chunks = null;
		}

		_grid = null;
		_mapControl = null;
		_DynamicTileRenderer = null;
		_playerKingdomTile = null;
		_worldMapManager = null;
	}
	
	/// <summary>
	/// Does not stop the coroutines directly; each loop ends only after its current wait, which can
	/// be up to 60 seconds for RefreshGrid. The next UpdateTileSpaceRect then starts a fresh set.
	/// </summary>
	public void RemoveCoroutines ()
	{
		_periodicRefreshStarted = false;
	}
	
	/// <summary>
	/// Gate for ShowInteractiveTiles. Within this class only ClearChunks assigns it, setting it to
	/// false.
	/// </summary>
	public bool Ready {
		get;set;
	}

	/// <summary>
	/// Keyed by the chunk origin that TileToChuckId computes.
	/// </summary>
	private Dictionary<MapPoint, UITileChunk> _chunks = new Dictionary<MapPoint, UITileChunk>();
	

	public void ShowPortals(bool show)
	{
		// A redraw is forced only when the value actually changes.
		if (_showPortals != show)
		{
			_showPortals = show;
			UpdateTileSpaceRect(true);
		}
	}

	public void ShowEmptyTiles(bool show)
	{
		// When hidden, the OPEN_TILE mesh is cleared at once, because ShowTileMeshes stops
		// recombining that group and would otherwise leave the old mesh on screen.
		_showEmptyTiles = show;

		if (!show)
		{
			// clear it
			_meshGroups[MeshGroup.MeshGroupType.OPEN_TILE].Clear(true);
		}

		UpdateTileSpaceRect(true);
	}

	public void ShowAllianceInfluence(string allianceId, AllianceInfo alliance)
	{
		// Static call, so it affects every kingdom tile, not just those in this manager's chunks.
		DigitKingdomTile.ShowAllianceInfluence (allianceId, alliance);
	}

	public void Refresh()
	{
		UpdateTileSpaceRect(true);
	}

	/// <summary>
	/// Release the sigil sprites of all tiles and drop the chunks so we can effectively flush/start from scratch
	/// </summary>
	public void ClearChunks()
	{
		// Steps run in this order: sigils are released, army markers dropped, error tiles
		// processed, then chunks and the resource list cleared. Because _resourceTiles is emptied,
		// the next UpdateTargets treats every resource tile as new, while _pveTargets and
		// _shrineTiles keep their contents.
		Ready = false;

		foreach (UITileChunk chunk in _chunks.Values)
		{
			foreach (DigitBaseTile tile in chunk.Tiles)
			{
				if(chunk != null) 
					tile.ReleaseSigilSprite();
				
			}
		}
		_armyPaths.Clear();
		foreach (UITileChunk chunk in _chunks.Values)
		{
			chunk.ProcessErrorTiles();
		}

		_chunks.Clear();
		_resourceTiles.Clear();
	}

	public void ClearNonShowingMeshes(MeshGroup.MeshGroupType type)
	{
		// Keys are copied first because removing entries while enumerating the dictionary itself
		// would throw. Whatever the type, the filter is _terrainMeshesShowing.
		List<MapPoint> meshesToRemove = new List<MapPoint>(_meshGroups[type].MeshDict.Keys);
		foreach (MapPoint meshKey in meshesToRemove)
		{
			if (!_terrainMeshesShowing.Contains(meshKey))
			{
				_meshGroups[type].MeshDict.Remove(meshKey);
			}
		}
	}

	public void ClearMeshes()
	{
		if (_meshGroups != null)
		{
			foreach (KeyValuePair<MeshGroup.MeshGroupType, MeshGroup> groupPair in _meshGroups)
			{
				if (groupPair.Value != null)
				{
					groupPair.Value.Clear(true);
				}
			}
		}
	}

	/// <summary>
	/// A position counts as empty only if the grid has no tile there and neither the PVE nor the
	/// resource position set contains it. Example: a PVE target at (3,4) with no grid tile returns
	/// false.
	/// </summary>
	public bool IsPositionEmpty(int tileX, int tileY)
	{
		Tile tile = _grid[tileX, tileY];
		MapPoint point = tile != null ? tile.Point : new MapPoint(tileX, tileY);
		if (tile != null || _pveTilePositionSet.Contains(point) || _resourceTilePositionSet.Contains(point))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Ignores its arguments; UpdateTileSpaceRect reads pan and zoom straight from the control.
	/// </summary>
	private void PositionOrZoomChanged(Vector2 panPosition, float zoom)
	{
		UpdateTileSpaceRect();
	}



	/* data stuff */
	public void UpdateGrid(Grid grid)
	{
		_grid = grid;
		UpdateTileSpaceRect(true); // only need to get new if grid changed
	}
	
	/// <summary>
	/// Paths are matched by UIPath equality and the string keys are ignored. Given current {A,B}
	/// and incoming {B,C}, C gets a new marker, A's marker is dropped and B keeps its existing
	/// marker.
	/// </summary>
	public void UpdateArmies(Dictionary<string, UIPath> armyPaths)
	{
		// check which should be removed
		List<UIPath> addPaths = new List<UIPath>();
		List<UIPath> removePaths = new List<UIPath>();

		addPaths.AddRange(armyPaths.Values);
		removePaths.AddRange(_armyPaths.Keys);

		foreach (UIPath cPath in _armyPaths.Keys)
		{
			if (addPaths.Contains(cPath))
			{
				addPaths.Remove(cPath);
			}
		}

		foreach (UIPath aPath in armyPaths.Values)
		{
			if (removePaths.Contains(aPath))
			{
				removePaths.Remove(aPath);
			}
		}

		foreach (UIPath addPath in addPaths)
		{
			// The stale flag given to a new marker stays true until more than 4 seconds have
			// passed since the level loaded.
			bool isStale = true;
			if (Time.timeSinceLevelLoad > 4.0f) {
				isStale = false;
			}
			
			_armyPaths.Add(addPath, new DigitArmyMarker(addPath, isStale, _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas, _DynamicTileRenderer.SigilAtlas));
		}

		foreach (UIPath removePath in removePaths)
		{
			_armyPaths.Remove(removePath);
		}
	}
	
	/// <summary>
	/// Builds a resource tile only when the chunk has nothing at that point. An occupied tile gets
	/// kingdom info: the player's own tile from local data, anyone else's through a request whose
	/// callback updates the tile.
	/// </summary>
	void CreateCRTile (ResourceTile resourceTile, UITileChunk chunk)
	{
		// True whenever the state is anything other than UNOCCUPIED.
		bool isSchrodingersTile = resourceTile.State != ResourceTileState.UNOCCUPIED;
		
		if (chunk.GetTile(resourceTile.Point) == null)
		{
			DigitCRTTile crt = new DigitCRTTile(resourceTile.Type, resourceTile.Level, resourceTile.UserInfo, isSchrodingersTile, resourceTile.Point, _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas, _DynamicTileRenderer.SigilAtlas);
			
			// request info only if this is a live kingdom and not our own
			if (resourceTile.State != ResourceTileState.UNOCCUPIED) {
				// use local data for our own kingdoms, send a request for info for other kingdoms
				if (_userId == crt.UserID) {
					crt.KingdomInfoRecievedCallback(crt.UserID, _playerKingdomInfo);
				} else {
					_worldMapManager.RequestKingdomInfo(crt.UserID, crt.KingdomInfoRecievedCallback);
				}
			}

			// Chunk occupancy is checked again just before adding, so the tile is added only if
			// the point is still free.
			if (chunk.GetTile(resourceTile.Point) == null) {
				chunk.AddTile(crt);
			}
		}
	}

	/// <summary>
	/// The tile can only be built inside the RequestShrineInfo callback, because its type comes
	/// from the returned info. The second occupancy check in the callback keeps two overlapping
	/// requests from adding two tiles at one point.
	/// </summary>
	void CreateShrineTile(ConquerableTile conquerableTile, UITileChunk chunk)
	{
		bool isSchrodingersTile = conquerableTile.State != ConquerableTileState.UNOCCUPIED;
		
		if (chunk.GetTile(conquerableTile.Point) == null) {

			_worldMapManager.RequestShrineInfo(conquerableTile.CID, (CID, info) => {

				DigitShrineTile sTile = new DigitShrineTile(info.Type, conquerableTile.UserInfo, isSchrodingersTile, conquerableTile.Point, _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas, _DynamicTileRenderer.SigilAtlas);

				if (conquerableTile.State != ConquerableTileState.UNOCCUPIED) {
					// use local data for our own kingdoms, send a request for info for other kingdoms
					if (_userId == sTile.UserID) {
						sTile.KingdomInfoRecievedCallback(sTile.UserID, _playerKingdomInfo);
					} else {
						_worldMapManager.RequestKingdomInfo(sTile.UserID, sTile.KingdomInfoRecievedCallback);
					}
				}

				if (chunk.GetTile(conquerableTile.Point) == null) {
					chunk.AddTile(sTile);
				}
			});
		}
	}
	
	/// <summary>
	/// Handles three independent sections, each skipped when its list is null, and ends with a
	/// forced refresh. Utilities.CreateDiffLists splits new against old into lists that are used
	/// here as added, removed and unchanged.
	/// </summary>
	public void UpdateTargets(List<Target> pveTargets, List<ResourceTile> resourceTiles, List<ConquerableTile> conquerableTiles)
	{
		// PVE TARGETS
		_pveTilePositionSet.Clear();
		if (pveTargets != null)
		{
			List<Target> addTarget, noChange, removeTarget;
			Utilities.CreateDiffLists(pveTargets, _pveTargets, out addTarget, out removeTarget, out noChange);
			foreach (Target add in addTarget)
			{
				// PVE entries use GetOrCreateChunk, so they build chunks even off screen. Resource
				// and shrine entries use GetChunk and skip positions whose chunk does not exist
				// yet.
				UITileChunk chunk = GetOrCreateChunk(add.Position.X, add.Position.Y);
				DigitBaseTile tmpTile = chunk.GetTile(add.Position);
				DigitPVETile pveTargetTile = tmpTile as DigitPVETile;
				if (pveTargetTile != null)
				{
					// The third argument is true for added targets and false for unchanged ones.
					pveTargetTile.SetAll(add.ResourceType, add.Level, true);
				}
				else
				{
					DigitPVETile newPveTargetTile = new DigitPVETile(add.ResourceType, add.Level, add.Position, _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas, _DynamicTileRenderer.SigilAtlas);
					chunk.AddTile(newPveTargetTile);
				}
			}

			foreach (Target remove in removeTarget)
			{
				UITileChunk chunk = GetOrCreateChunk(remove.Position.X, remove.Position.Y);
				DigitBaseTile tmpTile = chunk.GetTile(remove.Position);
				DigitPVETile pveTargetTile = tmpTile as DigitPVETile;
				if (pveTargetTile != null)
				{
					// A removed target's tile is set empty and left in the chunk rather than
					// removed.
					pveTargetTile.SetEmpty();
				}
			}

			foreach (Target change in noChange)
			{
				UITileChunk chunk = GetOrCreateChunk(change.Position.X, change.Position.Y);
				DigitBaseTile tmpTile = chunk.GetTile(change.Position);
				DigitPVETile pveTargetTile = tmpTile as DigitPVETile;
				if (pveTargetTile != null)
				{
					pveTargetTile.SetAll(change.ResourceType, change.Level, false);
				}
			}
			
			
			// A copy is stored, so the next diff compares against this call's contents even if the
			// caller later changes its list.
			this._pveTargets = new List<Target>(pveTargets);
			foreach (Target target in pveTargets)
			{
				_pveTilePositionSet.Add(target.Position);
			}
		}

		// RESOURCE TILES
		if (resourceTiles != null)
		{
			_resourceTilePositionSet.Clear();
			List<ResourceTile> addResourceTiles, noChangeTiles, removeResourceTiles;
			Utilities.CreateDiffLists(resourceTiles, _resourceTiles, out addResourceTiles, out removeResourceTiles, out noChangeTiles);


			// update the tiles that were here and were not added or removed, they might have changed user info!
			foreach (ResourceTile noChangeTile in noChangeTiles)
			{
				// An unchanged entry whose chunk exists but holds no tile is moved to the add
				// list, so it still gets built below.
				UITileChunk chunk = GetChunk(noChangeTile.Position.X, noChangeTile.Position.Y);
				if (chunk == null) continue;
				DigitBaseTile tmpTile = chunk.GetTile(noChangeTile.Position);
				if ( tmpTile == null ){ 
					addResourceTiles.Add(noChangeTile);
				} else {
					DigitCRTTile crtTile = tmpTile as DigitCRTTile;
					// UpdateContents reports whether anything changed. Only then is kingdom info
					// refreshed: locally for the player, or by a request under the new owner's id.
					bool updated = crtTile.UpdateContents(noChangeTile.UserInfo, noChangeTile.State != ResourceTileState.UNOCCUPIED);
					if ( updated && _userId == crtTile.UserID ){
						crtTile.KingdomInfoRecievedCallback( crtTile.UserID, _playerKingdomInfo);
					}
					if ( updated && _userId != crtTile.UserID && noChangeTile.UserInfo != null && !String.IsNullOrEmpty(noChangeTile.UserInfo.UserId))
					{
						_worldMapManager.RequestKingdomInfo(noChangeTile.UserInfo.UserId, crtTile.KingdomInfoRecievedCallback);
					}
				}
			}
      
			// remove tiles that are gone
			foreach (ResourceTile removeTile in removeResourceTiles)
			{
				UITileChunk chunk = GetChunk(removeTile.Position.X, removeTile.Position.Y);
				if (chunk == null) continue;
				DigitBaseTile tmpTile = chunk.GetTile(removeTile.Position);
				DigitCRTTile crt = tmpTile as DigitCRTTile; 
				if ( crt != null ){
					// Only a DigitCRTTile is removed; any other tile type at the same point is
					// left alone.
					chunk.RemoveTile(crt);
				}
			} // end removed tiles loop
      
			// add new
			foreach (ResourceTile resourceTile in addResourceTiles)
			{
				UITileChunk chunk = GetChunk(resourceTile.Position.X, resourceTile.Position.Y);
				// Skipped when the chunk does not exist yet; GetOrCreateChunk builds resource
				// tiles from the grid once that chunk is created.
				if (chunk == null) continue;
				CreateCRTile(resourceTile, chunk);
			}
			// set the current resources
			_resourceTiles = new List<ResourceTile>(resourceTiles);
			foreach (ResourceTile resourceTile in resourceTiles)
			{
				_resourceTilePositionSet.Add(resourceTile.Position);
			}
		}

		if (conquerableTiles != null)
		{
			// shrines
			List<ConquerableTile> addConquerableTiles, noChangeConquerableTiles, removeConquerableTiles;
			Utilities.CreateDiffLists(conquerableTiles, _shrineTiles, out addConquerableTiles, out removeConquerableTiles, out noChangeConquerableTiles);
													  

			// update the tiles that were here and were not added or removed
			foreach (ConquerableTile noChangeTile in noChangeConquerableTiles)
			{
				// Conquerable tiles are located by Point, while resource tiles use Position.
				UITileChunk chunk = GetChunk(noChangeTile.Point.X, noChangeTile.Point.Y);
				if (chunk == null) continue;
				DigitBaseTile tmpTile = chunk.GetTile(noChangeTile.Point);

				DigitShrineTile sTile = tmpTile as DigitShrineTile;
				if (sTile == null)
				{
					// An unchanged shrine with no DigitShrineTile in its chunk is moved to the add
					// list so it gets built.
					addConquerableTiles.Add(noChangeTile);
				}
				else
				{
					bool updated = sTile.UpdateContents(noChangeTile.UserInfo, noChangeTile.State != ConquerableTileState.UNOCCUPIED);
					if (updated && _userId == sTile.UserID)
					{
						sTile.KingdomInfoRecievedCallback(sTile.UserID, _playerKingdomInfo);
					}
					if (updated && _userId != sTile.UserID && noChangeTile.UserInfo != null && !String.IsNullOrEmpty(noChangeTile.UserInfo.UserId))
					{
						_worldMapManager.RequestKingdomInfo(noChangeTile.UserInfo.UserId, sTile.KingdomInfoRecievedCallback);
					}
				}
			}

			// remove
			foreach (ConquerableTile removeTile in removeConquerableTiles)
			{
				UITileChunk chunk = GetChunk(removeTile.Point.X, removeTile.Point.Y);
				if (chunk == null) continue;
				DigitBaseTile bTile = chunk.GetTile(removeTile.Point);
				DigitShrineTile sTile = bTile as DigitShrineTile;
				if (sTile != null)
				{
					chunk.RemoveTile(sTile);
				}
			}
			// add new
			foreach (ConquerableTile addTile in addConquerableTiles)
			{
				UITileChunk chunk = GetChunk(addTile.Point.X, addTile.Point.Y);
				if (chunk == null) continue;
				// Entries without a CID are removed from the caller's list, so they are not stored
				// in _shrineTiles and appear as additions again on the next call.
				if ( String.IsNullOrEmpty(addTile.CID) ){ 
					conquerableTiles.Remove(addTile);
					continue;
				}
				// Only the Shrine type gets a tile here, but other conquerable types are still
				// kept in _shrineTiles.
				if (addTile.Type == ConquerableTypes.Shrine)
				{
					CreateShrineTile(addTile, chunk);
				}

			}
			// set the current 
			_shrineTiles = new List<ConquerableTile>(conquerableTiles);
		}

		UpdateTileSpaceRect(true);
	}
	
	
	/// <summary>
	/// Reads each sprite's inner rect. When an atlas stores pixel coordinates they are converted
	/// against its texture size. A sprite name repeated across the two atlases would make Add
	/// throw.
	/// </summary>
	private void CreateTileUVDictionary()
	{
		_tileUVs = new Dictionary<string, Rect>();
		foreach (var meshGroup in _meshGroups)
		{
			List<UIAtlas.Sprite> spriteList = meshGroup.Value.Atlas.spriteList;
			foreach (var sprite in spriteList)
			{
				Rect uv;
				UIAtlas atlas = meshGroup.Value.Atlas;
				Texture texture = atlas.spriteMaterial.mainTexture;
				if (atlas.coordinates == UIAtlas.Coordinates.TexCoords)
				{
					uv = sprite.inner;
				}
				else
				{
					uv = NGUIMath.ConvertToTexCoords(sprite.inner, texture.width, texture.height);
				}
				_tileUVs.Add(sprite.name, uv);
			}
		}
	}
	
	/// <summary>
	/// Example: screen 1000 px wide, tile 100 px, zoom 1, scale 1 gives tilesAcross = 10 + 2 = 12;
	/// a pan x of -1000 then gives 10 - 6 = 4, so the rect starts at column 4 unless the viewable
	/// area's xMin is larger. Convert.ToInt32 rounds to the nearest integer rather than truncating.
	/// </summary>
	private void UpdateTileSpaceRect(bool forceTileChanges = false)
	{
		float zoom = _mapControl.GetZoom();
		Vector2 worldSpacePan = _mapControl.GetPanPosition() / zoom;
		float scale = _mapControl.ActiveScale();

		float virtualScale = scale;
		
		int tilesAcross = Convert.ToInt32((float)Screen.width / (_tileWidthPX * zoom) * virtualScale + ExtraTiles); // ExtraTiles = 2
		int tilesDown = Convert.ToInt32((float)Screen.height / (_tileHeightPX * zoom) * scale + ExtraTiles);
		
		// X divides the pan by the negative tile width while Y divides by the positive height, so
		// the two axes use opposite pan signs.
		int tileX = Math.Max(Convert.ToInt32(MapTouchCapture.viewableArea.xMin), Convert.ToInt32(worldSpacePan.x / -_tileWidthPX - tilesAcross * 0.5f));
		int tileY = Math.Max(Convert.ToInt32(MapTouchCapture.viewableArea.yMin), Convert.ToInt32(worldSpacePan.y / _tileHeightPX - tilesDown * 0.5f));
		
		_tileCoordinateSpaceRect.Set(Convert.ToInt32(tileX), Convert.ToInt32(tileY), tilesAcross, tilesDown);


		// remove extra tiles
		int xMin = Mathf.Clamp(_tileCoordinateSpaceRect.Left, Convert.ToInt32(MapTouchCapture.viewableArea.xMin), Convert.ToInt32(MapTouchCapture.viewableArea.xMax));
		int xMax = Mathf.Clamp(_tileCoordinateSpaceRect.Right, Convert.ToInt32(MapTouchCapture.viewableArea.xMin), Convert.ToInt32(MapTouchCapture.viewableArea.xMax));
		int yMin = Mathf.Clamp(_tileCoordinateSpaceRect.Bottom, Convert.ToInt32(MapTouchCapture.viewableArea.yMin), Convert.ToInt32(MapTouchCapture.viewableArea.yMax));
		int yMax = Mathf.Clamp(_tileCoordinateSpaceRect.Top, Convert.ToInt32(MapTouchCapture.viewableArea.yMin), Convert.ToInt32(MapTouchCapture.viewableArea.yMax));
		_tileCoordinateSpaceRect.Set(xMin, yMax, Math.Abs(xMax - xMin), Math.Abs(yMin - yMax));
		
		// Meshes are updated on every call, while interactive tiles also depend on Ready and on
		// the rect changing.
		ShowTileMeshes(_tileCoordinateSpaceRect, forceTileChanges);
		ShowInteractiveTiles(_tileCoordinateSpaceRect, forceTileChanges);

		// Started once while the flag is set, on the first call; after RemoveCoroutines, the next
		// call starts a new set.
		if (!_periodicRefreshStarted) {
			_periodicRefreshStarted = true;
			KotrContext.Instance.CoroutineStarter.StartCoroutine(RefreshVisibleChunksKingdomData());
			KotrContext.Instance.CoroutineStarter.StartCoroutine(RefreshOurKingdomData());
			KotrContext.Instance.CoroutineStarter.StartCoroutine(RefreshGrid());
			KotrContext.Instance.CoroutineStarter.StartCoroutine(HackRefreshResourceTiles());
		}
	}


	/// <summary>
	/// Polls once a second. The shared flag is reset before the refresh request so that a single
	/// grid change triggers a single resource refresh.
	/// </summary>
	private IEnumerator HackRefreshResourceTiles() {
		while (_periodicRefreshStarted) {
			if (KotrContext.Instance.Model.World.Grid.Data.HasBeenUpdated) {
				KotrContext.Instance.Model.World.Grid.Data.HasBeenUpdated = false;
				_worldMapManager.ForceRefreshCurrentResourceTiles();
			}
			yield return new WaitForSeconds(1);
		}
	}
	
	/// <summary>
	/// Expands the rect's edges outward to multiples of 25 and lists each chunk origin. Example:
	/// Left 30, Right 60, Top 10, Bottom 40 gives x = 25 and 50 and y = 0 and 25, so four ids.
	/// </summary>
	private List<MapPoint> MapRectToChunkIds(MapRect worldSpaceScreenRect)
	{
		var visibleChunkIds = new List<MapPoint>();
		
		double directorTileChunkSize = 25;
		
		int startX = Convert.ToInt32(Math.Floor(worldSpaceScreenRect.Top/directorTileChunkSize)*directorTileChunkSize);
		int endX = Convert.ToInt32(Math.Ceiling(worldSpaceScreenRect.Bottom/directorTileChunkSize)*directorTileChunkSize);
		
		int startY = Convert.ToInt32(Math.Floor(worldSpaceScreenRect.Left/directorTileChunkSize)*directorTileChunkSize);
		int endY = Convert.ToInt32(Math.Ceiling(worldSpaceScreenRect.Right/directorTileChunkSize)*directorTileChunkSize);
		
		// Top and Bottom bound the outer loop, whose variable becomes each point's Y; Left and
		// Right bound the inner loop, which supplies X.
		for (int y = startX; y < endX; y += ChunkSize) {
			for (int x = startY; x < endY; x += ChunkSize) {
				visibleChunkIds.Add(new MapPoint(x,y));
			}		
		}
		
		return visibleChunkIds;
	}
	
	/// <summary>
	/// Same expansion as MapRectToChunkIds, but with mesh-block size steps instead of chunk size.
	/// </summary>
	private List<MapPoint> MapRectToMeshIds(MapRect worldSpaceScreenRect)
	{
		var visibleMeshIds = new List<MapPoint>();
		
		int startX = Convert.ToInt32(Math.Floor(worldSpaceScreenRect.Top/MeshGroup.TILES_PER_MESH_WIDTH)*MeshGroup.TILES_PER_MESH_WIDTH);
		int endX = Convert.ToInt32(Math.Ceiling(worldSpaceScreenRect.Bottom/MeshGroup.TILES_PER_MESH_WIDTH)*MeshGroup.TILES_PER_MESH_WIDTH);
				int startY = Convert.ToInt32(Math.Floor(worldSpaceScreenRect.Left/MeshGroup.TILES_PER_MESH_WIDTH)*MeshGroup.TILES_PER_MESH_WIDTH);
		int endY = Convert.ToInt32(Math.Ceiling(worldSpaceScreenRect.Right/MeshGroup.TILES_PER_MESH_WIDTH)*MeshGroup.TILES_PER_MESH_WIDTH);
		
		for (int y = startX; y < endX; y += Convert.ToInt32(MeshGroup.TILES_PER_MESH_WIDTH)) {
			for (int x = startY; x < endY; x += Convert.ToInt32(MeshGroup.TILES_PER_MESH_WIDTH)) {
				visibleMeshIds.Add(new MapPoint(x,y));
			}		
		}
		
		return visibleMeshIds;
	}
	
	
	private void ShowTileMeshes(MapRect worldSpaceScreenRect, bool forceUpdate)
	{
		// A rect that only shrinks finds every id already showing, so it does not recombine unless
		// the update is forced.
		var visibleMeshesPoints = MapRectToMeshIds(worldSpaceScreenRect);
		

		var mustUpdate = false;
		foreach (MapPoint visibleMeshId in visibleMeshesPoints)
		{
			if (!_terrainMeshesShowing.Contains(visibleMeshId))
			{
				mustUpdate = true;
				break;
			}
		}

		if (forceUpdate || mustUpdate)
		{
			CombineMeshes(visibleMeshesPoints, MeshGroup.MeshGroupType.ENVIRONMENT);

			if (_showEmptyTiles)
			{
				CombineMeshes(visibleMeshesPoints, MeshGroup.MeshGroupType.OPEN_TILE);
			}
			
			_terrainMeshesShowing = visibleMeshesPoints;
		}
	}

	/// <summary>
	/// Merges each visible block's mesh into the group's single filter mesh. With useMatrices false
	/// the block vertices are used as built, and they already carry map positions from
	/// CreateTerrainMesh. An empty list leaves the previous mesh in place.
	/// </summary>
	private void CombineMeshes(List<MapPoint> meshesToShow, MeshGroup.MeshGroupType type)
	{
		if (meshesToShow.Count == 0) {
			return;
		}

		CombineInstance[] tileMeshCombine = new CombineInstance[meshesToShow.Count];
		
		for (int i=0; i<meshesToShow.Count; i++) {
			tileMeshCombine [i].mesh = GetMesh(meshesToShow [i], type);
		}
		
		Mesh tileMesh = _meshGroups[type].MeshFilterObj.sharedMesh;
		
		// The first time, a new mesh is created and assigned. After that, the existing shared mesh
		// is rebuilt in place.
		if (tileMesh == null) {
			tileMesh = new Mesh ();
			tileMesh.CombineMeshes (tileMeshCombine, true, false);
			_meshGroups[type].MeshFilterObj.mesh = tileMesh;
		} else {
			_meshGroups[type].MeshFilterObj.sharedMesh.CombineMeshes (tileMeshCombine, true, false);
		}
	}
	
	private void ShowInteractiveTiles(MapRect visibleRect, bool forceUpdate)
	{
		// wait to render until we have a valid grid
		if (!Ready)
		{
			return;
		}
		if (!forceUpdate && visibleRect == this._previousVisbleRect) return;
		this._visibleRect = visibleRect;
		
		var visibleChunksPoints = MapRectToChunkIds(visibleRect);

		UpdateChunks(visibleChunksPoints);
		
		// A forced pass reconciles kingdom tiles against the grid in every chunk, not only the
		// visible ones.
		if (forceUpdate)
		{
			// remove kingdom tiles that aren't on the grid any more
			Dictionary<string, DigitKingdomTile> allianceTiles = new Dictionary<string, DigitKingdomTile>();
			foreach (UITileChunk chunk in _chunks.Values)
			{
				foreach (DigitBaseTile tile in chunk.Tiles)
				{
					DigitKingdomTile kingdomTile = tile as DigitKingdomTile;
					if (kingdomTile != null)
					{
						Tile gTile = _grid.At(kingdomTile.TilePosition.X, kingdomTile.TilePosition.Y);
						if (gTile == null || !gTile.IsKingdom() || !((KingdomTile) gTile).UserId.Equals(kingdomTile.UserID))
						{
							if(!allianceTiles.ContainsKey(kingdomTile.UserID))
								allianceTiles.Add(kingdomTile.UserID, kingdomTile);
						} // end if grid no longer contains kingdom
					} // end if our tile is a kingdom
				} // end foreach rendered tile


				// remove kingdoms
				foreach (DigitKingdomTile tile in allianceTiles.Values)
				{
					chunk.RemoveTile(tile);
				}
				
				
				// add new ones
				for (int i = chunk.TopLeft.Y; i < chunk.BottomRight.Y; i++)
				{
					for (int j = chunk.TopLeft.X; j < chunk.BottomRight.X; j++)
					{
						Tile tile = _grid.At(j, i);
						if ( tile != null && tile is Belvevik.Kotr.Model.ShrineTiles.ConquerableTile  ){
							Belvevik.Kotr.Model.ShrineTiles.ConquerableTile cTile = tile as Belvevik.Kotr.Model.ShrineTiles.ConquerableTile;
							
							// Wall tiles only update tower-click data, requesting the owner's info
							// with forceUpdate, which is true in this branch.
							if (cTile.Type == ConquerableTypes.RealmTowerDefence)
							{
								_worldMapManager.GetTowerClick().AddWallTile(tile); 
								if ( !String.IsNullOrEmpty(cTile.UserInfo.UserId) ){
									_worldMapManager.RequestKingdomInfo(cTile.UserInfo.UserId, (userId, info) => {
										_worldMapManager.GetTowerClick().AddKingdomInfo(cTile, info);
									
									}, forceUpdate);
								}else{
									_worldMapManager.GetTowerClick().AddKingdomInfo(cTile, null);
								}
							}
							else if (cTile.Type == ConquerableTypes.RealmTower)
							{
								// A tower needs the DigitTowerTile that GetOrCreateChunk built.
								// Its kingdom info is refreshed only when the grid shows a
								// different owner.
								DigitBaseTile gTile = chunk.GetTile(tile.Point);
								if ( gTile == null ) continue;
								DigitTowerTile towerTile = gTile as DigitTowerTile;
								if ( towerTile.UserID != cTile.UserInfo.UserId ){
									if ( !String.IsNullOrEmpty(cTile.UserInfo.UserId)){
										_worldMapManager.RequestKingdomInfo(cTile.UserInfo.UserId, towerTile.KingdomInfoRecievedCallback, forceUpdate);
									}else{
										towerTile.KingdomInfoRecievedCallback(null, null); // needed to clear the prev player's sigil etc
									}
								}
								_worldMapManager.SetTowerClickColliders(tile.Point); // don't add kingdom info, towers pass their cTileInfo as a param
								_worldMapManager.GetTowerClick().SetTowerTile(cTile);
							} 
						}
						
						// A kingdom tile is added only where the chunk has no tile yet.
						if (tile != null && tile.IsKingdom() && chunk.GetTile(tile.Point) == null)
						{
							KingdomTile kTile = tile as KingdomTile;
							if (allianceTiles.ContainsKey(kTile.UserId))
							{
								// reuse the removed tile at its new position
								DigitKingdomTile fromAlliance = allianceTiles[kTile.UserId];
								// A moved kingdom keeps its existing tile object with its current
								// info, shifted to the new point.
								fromAlliance.TilePosition = tile.Point;
								chunk.AddTile(allianceTiles[kTile.UserId]);
							}
							else if (kTile.UserId.Equals(_userId))
							{
								// The player's kingdom uses local info and the shared lazily
								// created tile, whose info is pushed right after it is added.
								_worldMapManager.UpdateInfoWithKingdomModel(ref _playerKingdomInfo);
								if (_playerKingdomTile == null)
								{
									_playerKingdomTile = new DigitKingdomTile(_userId, _playerKingdomInfo.Position, _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas, _DynamicTileRenderer.SigilAtlas);
								}
								chunk.AddTile(_playerKingdomTile);
								_playerKingdomTile.KingdomInfoRecievedCallback(kTile.UserId, _playerKingdomInfo);
							} // end userKing.Id == userId

							else 
							{
								DigitKingdomTile kingKingdomTile = new DigitKingdomTile(kTile.UserId, tile.Point, _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas, _DynamicTileRenderer.SigilAtlas);
								chunk.AddTile(kingKingdomTile);
								_worldMapManager.RequestKingdomInfo (kingKingdomTile.UserID, kingKingdomTile.KingdomInfoRecievedCallback);
							}// if their tile is their kingdom tile, update kingdom else make a new tile and pass the callback
						} // this if is addtile if tile is not null and is a kingdom but the chunk has no tile
					} // x
				} // y
			} // end foreach chunk
		}
		// Recorded after the work, so the next unforced call with the same rect returns early.
		this._previousVisbleRect = visibleRect;

	} // end showInteractiveTiles
	
 
	/// <summary>
	/// After a 10 second start delay, it re-requests the grid every 60 seconds and releases sigil
	/// sprites of chunks that are not in the last visible list.
	/// </summary>
	private IEnumerator RefreshGrid ()
	{
		yield return new WaitForSeconds(10); // let grid load 1st

		while (_periodicRefreshStarted) {
			if ( _worldMapManager != null ) {
				_worldMapManager.GetGrid (false);	
			}
			
			if (_chunks != null && lastVisibleChunks != null) {
				foreach (UITileChunk chunk in _chunks.Values)
				{
					if (!lastVisibleChunks.Contains(chunk))
					{
						foreach (DigitBaseTile tile in chunk.Tiles)
						{
							tile.ReleaseSigilSprite();	
						}
					}
				}
			}
			
			yield return new WaitForSeconds(RefreshGridTimeout); // 60 seconds
		}		
	}
	

	/// <summary>
	/// Every second, once the player's tile exists, it copies fresh kingdom data, updates the
	/// static own-alliance id, moves the tile and pushes the info to it.
	/// </summary>
	private IEnumerator RefreshOurKingdomData ()
	{
		while (_periodicRefreshStarted) {
			
			if (_playerKingdomTile != null) {
				_worldMapManager.UpdateInfoWithKingdomModel(ref _playerKingdomInfo);
				DigitKingdomTile.ownAllianceId = _playerKingdomInfo.Alliance;
				
				// update the position!
				this._playerKingdomTile.TilePosition = _playerKingdomInfo.Position;
				
				this._playerKingdomTile.KingdomInfoRecievedCallback(this._userId, _playerKingdomInfo);
			}
			yield return new WaitForSeconds(RefreshPlayerTileTimeout); // 1 second
		}
	}
	
	/// <summary>
	/// Every 5 seconds it re-requests info for every visible kingdom tile except the player's. It
	/// walks a copy of the list taken at the start of the pass and yields one frame per chunk to
	/// spread the requests out.
	/// </summary>
	private IEnumerator RefreshVisibleChunksKingdomData ()
	{
		while (_periodicRefreshStarted) {
			if (lastVisibleChunks != null) {
				List<UITileChunk> copiedLastVisibleChunks = new List<UITileChunk> (lastVisibleChunks);
				foreach (UITileChunk chunk in copiedLastVisibleChunks) {
					foreach (DigitBaseTile tile in chunk.Tiles) {
						// The exact type comparison leaves out subclasses as well as the other
						// tile kinds.
						if (tile.GetType () == typeof(DigitKingdomTile)) { // skips CRT, pve, towers
							DigitKingdomTile kingdomTile = (DigitKingdomTile)tile;
							if (!kingdomTile.Equals (_playerKingdomTile)) {
								_worldMapManager.RequestKingdomInfo (kingdomTile.UserID, kingdomTile.KingdomInfoRecievedCallback);
							}
						}
					} // end for "TILES" VISIBLE
					yield return null;
				} // end for each chunk
			} // close if ! null
			yield return new WaitForSeconds (VisibleChunksRefreshTimeout); // 5 seconds
		}
	}
	
	
	
	/// <summary>
	/// A new chunk is built by GetOrCreateChunk (spawn, shrine, tower, wall and resource tiles),
	/// then gets PVE targets and kingdoms here; an existing chunk is only re-enabled. All other
	/// chunks stop rendering, and the visible list replaces lastVisibleChunks.
	/// </summary>
	private void UpdateChunks (List<MapPoint> visibleChunksPoints)
	{
		List<UITileChunk> visibleChunks = new List<UITileChunk>(visibleChunksPoints.Count);
		
		var gridBoundsUL = _worldMapManager.GetStaticGrifBoundsUpperLeft(); // the top-most, left-most tile visible on map
		var gridBoundsLR = _worldMapManager.GetStaticGrifBoundsLowerRight();// bottom-most, right-most
		
		foreach (MapPoint visibleChunksPoint in visibleChunksPoints)
		{
			// The ids from MapRectToChunkIds are already chunk origins, so this returns the same
			// point that the else branch uses as a key directly.
			MapPoint chunkId = TileToChuckId(visibleChunksPoint.X, visibleChunksPoint.Y);
			if (! _chunks.ContainsKey(chunkId))
			{
				UITileChunk chunk = GetOrCreateChunk(visibleChunksPoint.X, visibleChunksPoint.Y); // auto makes a chunk and adds a grid[25x25] in

				// auto-render PVE targets
				chunk.ShouldRender = true;
				if (_pveTargets != null)
				{
					foreach (Target target in _pveTargets)
					{
						// Only targets inside this chunk's 25x25 area get a tile.
						if ( IsInsideRect(new MapRect(chunk.TopLeft.X, chunk.TopLeft.Y, ChunkSize, ChunkSize), target.Position.X, target.Position.Y) )
						{
							DigitPVETile newPveTargetTile = new DigitPVETile(
								target.ResourceType, 
								target.Level, 
								target.Position, 
								_DynamicTileRenderer.FontMat, 
								_DynamicTileRenderer.MapAtlas, 
								_DynamicTileRenderer.SigilAtlas);
							
							chunk.AddTile(newPveTargetTile);
						}
					}
				}

				// auto-render kingdom tiles for everything in the whole chunk
				for (int y = chunk.TopLeft.Y; y < chunk.BottomRight.Y; y++)
				{
				    for (int x = chunk.TopLeft.X; x < chunk.BottomRight.X; x++)
					{
						Tile tile = _grid.At(x, y);
						if (tile != null)
						{
							if (tile.IsKingdom())
							{
								KingdomTile kTile = tile as KingdomTile;
								// do the self user check here too to auto create our kdata
								if (kTile.UserId.Equals(_userId))
								{
									_worldMapManager.UpdateInfoWithKingdomModel(ref _playerKingdomInfo);

									if (_playerKingdomTile == null) {
										_playerKingdomTile = new DigitKingdomTile(_userId, _playerKingdomInfo.Position, _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas, _DynamicTileRenderer.SigilAtlas);
									}
									chunk.AddTile(_playerKingdomTile);
									_playerKingdomTile.KingdomInfoRecievedCallback(kTile.UserId, _playerKingdomInfo);
								} // end ourKing check

								else
								{
									DigitKingdomTile kingKingdomTile = new DigitKingdomTile(kTile.UserId, tile.Point, _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas, _DynamicTileRenderer.SigilAtlas);
									chunk.AddTile(kingKingdomTile);
									_worldMapManager.RequestKingdomInfo(kingKingdomTile.UserID, kingKingdomTile.KingdomInfoRecievedCallback);
									
								} // end other player kingdoms
							} // end tile is Kingdom
							else {
								if (_showPortals && tile.IsPortal())
								{
									continue;
								}
							
								// GetOrCreateChunk has already added spawn tiles, so this lookup
								// usually finds one and skips.
								if (tile.GetType() == typeof(SpawnTile)) // pve campfire
								{
									DigitBaseTile foundTile = chunk.GetTile(tile.Point);
									if (foundTile == null)
									{
										DigitPVETile newPveTargetTile = new DigitPVETile(tile.Point, _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas, _DynamicTileRenderer.SigilAtlas);
										chunk.AddTile(newPveTargetTile);
									}
								}
							}
						} // end if not null
							
						
					} // inner loop x
				} // inner loop y

				visibleChunks.Add(chunk);
			}
			else
			{
				UITileChunk chunk = _chunks[visibleChunksPoint];

				chunk.ShouldRender = true;
				visibleChunks.Add(chunk);
			}
		} // end foreach visible chunk

		// put other chunks on the bench, we don't need to use/render them now
		foreach (UITileChunk chunk in _chunks.Values)
		{
			// Chunks are matched to visible ids by their TopLeft origin.
			if (!visibleChunksPoints.Contains(chunk.TopLeft))
			{
				chunk.ShouldRender = false;
			}
		}
		lastVisibleChunks = visibleChunks;
	}
	
	public void Update()
	{

		if (lastVisibleChunks == null) { return; }
		// Static fields are refreshed each frame before drawing, so kingdom tiles compare against
		// the player's current alliance and id.
		DigitKingdomTile.ownAllianceId = _playerKingdomInfo.Alliance;
        DigitKingdomTile.ownKingdomId = _userId;
		
		_DynamicTileRenderer.DrawChunks(lastVisibleChunks, _armyPaths, _mapControl.GetZoom(), _mapControl.GetZoomAsPercentOfMinMax(), _visibleRect);
	}
	
	
	/// <summary>
	/// Floor division sends negative coordinates to the lower chunk: (24, 0) maps to (0, 0) and
	/// (-1, 30) maps to (-25, 25).
	/// </summary>
	private MapPoint TileToChuckId(int x, int y)
	{
		double scaleFactor = ChunkSize;
		
		int chunkX = Convert.ToInt32(Math.Floor(x / scaleFactor) * scaleFactor);
		int chunkY = Convert.ToInt32(Math.Floor(y / scaleFactor) * scaleFactor);
		MapPoint chunkId = new MapPoint(chunkX, chunkY);
		
		return chunkId;
	}

	/// <summary>
	/// Chunks: returns the existing chunk or null
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <returns></returns>
	public UITileChunk GetChunk (int x, int y)
	{
		UITileChunk chunk = null;
		
		MapPoint chunkId = TileToChuckId(x,y);
		if ( _chunks.ContainsKey(chunkId) ){
			chunk = _chunks[chunkId];
		}
		return chunk;
	}

	/// <summary>
	/// When the chunk is new it is filled from the grid: spawn tiles become PVE tiles, shrines with
	/// a CID start an asynchronous shrine build, walls feed tower-click data, towers get a
	/// DigitTowerTile and resources get CRT tiles.
	/// </summary>
	private UITileChunk GetOrCreateChunk(int x, int y)
	{
		UITileChunk chunk = new UITileChunk();

		MapPoint chunkId = TileToChuckId(x,y);
		
		if (_chunks.ContainsKey(chunkId)) {
			chunk = _chunks[chunkId];	
		} else {
			// For non-negative coordinates this matches TileToChuckId, e.g. x = 37 gives 37 - 12 =
			// 25.
			int startX = x - (x % ChunkSize);
			int startY = y - (y % ChunkSize);
			
			chunk.SetMapPoints (startX, startY, startX + ChunkSize, startY + ChunkSize); // makes the 25x25 grid
			_chunks.Add (chunkId, chunk);
			
			for (int j = chunk.TopLeft.Y; j < chunk.BottomRight.Y; j++) {
				for (int i = chunk.TopLeft.X; i < chunk.BottomRight.X; i++) {
					Tile tile = _grid.At (i, j);
					if (tile != null) {
						if (tile.GetType () == typeof(SpawnTile)) { // pve campfire
							DigitPVETile pveTargetTile = chunk.GetTile (tile.Point) as DigitPVETile;
							
							if (pveTargetTile == null) {
								pveTargetTile = new DigitPVETile (tile.Point, _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas, _DynamicTileRenderer.SigilAtlas);
								chunk.AddTile (pveTargetTile);
							}
						} // pve camp fire
						
						if ( tile is ConquerableTile ){ // shrine, wall or tower
							ConquerableTile cTile = tile as ConquerableTile;
							if ( cTile.Type == ConquerableTypes.Shrine && !string.IsNullOrEmpty(cTile.CID)) {
								CreateShrineTile(tile as ConquerableTile, chunk);
							} else if ( cTile.Type == ConquerableTypes.RealmTowerDefence ){
								_worldMapManager.GetTowerClick().AddWallTile( tile ); // for data, not updating visiually
								if ( !String.IsNullOrEmpty(cTile.UserInfo.UserId) ){
									_worldMapManager.RequestKingdomInfo(cTile.UserInfo.UserId, (userId, info) => {
										_worldMapManager.GetTowerClick().AddKingdomInfo(cTile, info);
									});
								}else{
									_worldMapManager.GetTowerClick().AddKingdomInfo(cTile, null); // clears towerclick cache
								}
							}
							else if ( cTile.Type == ConquerableTypes.RealmTower ){
								_worldMapManager.SetTowerClickColliders(tile.Point); // don't add kingdom info, towers pass their cTileInfo as a param
								_worldMapManager.GetTowerClick().SetTowerTile(cTile); // same: not needed for the visual render

								// The tower tile is created at the scanned grid coordinate and
								// linked to the manager's tower-click handler.
								var t = new DigitTowerTile( new MapPoint(i,j), _worldMapManager.GetTowerClick(), _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas, _DynamicTileRenderer.SigilAtlas);

								_worldMapManager.RequestKingdomInfo(cTile.UserInfo.UserId, t.KingdomInfoRecievedCallback);
								chunk.AddTile(t); // must add the tile last, or will not have kingdom info!
							}

						}
						if (tile != null && tile.IsResource())
						{
							// CreateCRTile skips the point when the chunk already holds a tile
							// there.
							CreateCRTile(tile as ResourceTile, chunk);
						}
						
					
					} // end if not null
					
					
				} // inner loop x
			}
		}
		
		return chunk;
	}

	private bool IsInsideRect(MapRect visibleRect, int x, int y)
	{
		return visibleRect.Contains(x, y);
	}

	/// <summary>
	/// Collects environment tiles in the half-open range [left, right) by [top, bottom) and turns
	/// them into one block mesh.
	/// </summary>
	private Mesh CreateEnvironmentTilesMesh(int left, int top, int right, int bottom)
	{
		List<EnvironmentTile> tilesToCreate = new List<EnvironmentTile>();
		for (int i = top; i < bottom; i++)
		{
			for (int j = left; j < right; j++)
			{
				Tile tile = _grid.At(j, i);
				if (tile != null && tile.IsEnvironment())
				{
					tilesToCreate.Add((EnvironmentTile) tile);
				}
			}
		}
		
		Mesh tMesh = CreateTerrainMesh(tilesToCreate);
		return tMesh;
	}

	/// <summary>
	/// Every position with no grid tile inside the viewable area becomes an open-plot quad, unless
	/// a PVE target or resource tile sits there.
	/// </summary>
	private Mesh CreateOpenTilesMesh(int left, int top, int right, int bottom)
	{
		List<EnvironmentTile> tilesToCreate = new List<EnvironmentTile>();
		for (int i = top; i < bottom; i++)
		{
			for (int j = left; j < right; j++)
			{
				Tile tile = _grid.At(j, i);
				if (tile == null && MapTouchCapture.viewableArea.Contains(new Vector2(j, i)))
				{
					// In this branch tile is always null, so the point is always built from j and
					// i.
					MapPoint point = tile == null ? new MapPoint(j, i) : tile.Point;

					// Pve tiles override open tiles. So don't set the open tiles if there is a pve tile specified in that position
					bool overridePvetile = _pveTilePositionSet.Contains(point);
					if (overridePvetile)
					{
						continue;
					}
					bool overrideResourcetile = _resourceTilePositionSet.Contains(point);
					if (overrideResourcetile)
					{
						continue;
					}
					
					// Built with the same arguments at every position, so all open plots share one
					// UV lookup.
					EnvironmentTile terrainTile = new EnvironmentTile("plot", j, i, 0, "0");
					tilesToCreate.Add(terrainTile);
				}
			}
		}
		
		Mesh openTileMesh = CreateTerrainMesh(tilesToCreate);
		return openTileMesh;
	}


	/// <summary>
	/// Each tile becomes four vertices and six indices. Example: tile (2,3) at 100x50 px has anchor
	/// (200, -150); its corners span x 150..250 and y -175..-125 before division by nguiScale, and
	/// the Y is negated so rows run downward. All quads lie at z = -10.
	/// </summary>
	private Mesh CreateTerrainMesh(List<EnvironmentTile> tilesToCreate)
	{
		Mesh tMesh = new Mesh();
		
		if (tilesToCreate.Count == 0)
		{
			return tMesh;
		}

		Vector3[] normals = new Vector3[4 * tilesToCreate.Count];
		Vector3[] vertices = new Vector3[4 * tilesToCreate.Count];
		Vector2[] uv = new Vector2[4*tilesToCreate.Count];
		int[] triangles = new int[6 * tilesToCreate.Count];
		
		int vc = 0;
		int tc = 0;
		
		float nguiScale = 1000f;
		foreach (EnvironmentTile tile in tilesToCreate)
		{
			float xAnchor = tile.X * _tileWidthPX;
			float yAnchor = -tile.Y * _tileHeightPX;
			vertices[vc] = new Vector3((xAnchor - _halfTileVector.x) / nguiScale, (yAnchor - _halfTileVector.y) / nguiScale, -10);
			vertices[vc + 1] = new Vector3((xAnchor + _halfTileVector.x) / nguiScale, (yAnchor - _halfTileVector.y) / nguiScale, -10);
			vertices[vc + 2] = new Vector3((xAnchor - _halfTileVector.x) / nguiScale, (yAnchor + _halfTileVector.y) / nguiScale, -10);
			vertices[vc + 3] = new Vector3((xAnchor + _halfTileVector.x) / nguiScale, (yAnchor + _halfTileVector.y) / nguiScale, -10);
			
			normals[vc] = Vector3.forward;
			normals[vc + 1] = Vector3.forward;
			normals[vc + 2] = Vector3.forward;
			normals[vc + 3] = Vector3.forward;

			// A missing UV key throws and is caught and logged. vc and tc are not advanced, so the
			// next tile reuses those slots, and zero-filled slots remain at the end of the arrays.
			try
			{
				var uvRect = _tileUVs[tile.Id + "_" + tile.Variation];
				uv[vc] = new Vector3(uvRect.xMin, uvRect.yMin);
				uv[vc + 1] = new Vector3(uvRect.xMax, uvRect.yMin);
				uv[vc + 2] = new Vector3(uvRect.xMin, uvRect.yMax);
				uv[vc + 3] = new Vector3(uvRect.xMax, uvRect.yMax);
				
				
				// Two triangles, (0,2,1) and (2,3,1), cover the quad with the same winding.
				triangles[tc] = vc;
				triangles[tc + 1] = vc + 2;
				triangles[tc + 2] = vc + 1;
				triangles[tc + 3] = vc + 2;
				triangles[tc + 4] = vc + 3;
				triangles[tc + 5] = vc + 1;

				vc += 4;
				tc += 6;
			}
			catch (Exception e)
			{
				Belvevik.Lumberjack.Logger.LogUi(LogLevel.ERROR, "tried to make map uv for: " + tile.Id + "_" + tile.Variation);
				Belvevik.Lumberjack.Logger.LogUi(LogLevel.ERROR, "Missing tile information, cannot render tile properly : " + e.ToString());
			}
		}

		tMesh.vertices = vertices;
		tMesh.normals = normals;
		tMesh.triangles = triangles;
		tMesh.uv = uv;
		tMesh.RecalculateBounds();
		tMesh.Optimize();
		return tMesh;
	}

	/// <summary>
	/// Meshes are cached per group by block id and built only on first request. A grid change does
	/// not reach a cached block until ClearNonShowingMeshes or a group Clear removes it.
	/// </summary>
	private Mesh GetMesh(MapPoint meshId, MeshGroup.MeshGroupType type)
	{
		if (_meshGroups[type].MeshDict.ContainsKey(meshId))
		{
			return _meshGroups[type].MeshDict[meshId];
		}
		int left = meshId.X;
		int top = meshId.Y;

		Mesh mesh = null; // create the mesh and dictionary entry

		if (type == MeshGroup.MeshGroupType.ENVIRONMENT)
		{
			mesh = CreateEnvironmentTilesMesh(left, top, left + (int)MeshGroup.TILES_PER_MESH_WIDTH, top + (int)MeshGroup.TILES_PER_MESH_WIDTH);
		}
		else if (type == MeshGroup.MeshGroupType.OPEN_TILE)
		{
			mesh = CreateOpenTilesMesh(left, top, left + (int)MeshGroup.TILES_PER_MESH_WIDTH, top + (int)MeshGroup.TILES_PER_MESH_WIDTH);
		}
		
		_meshGroups[type].MeshDict.Add(meshId, mesh);
		
		return mesh;
	}

	public Target GetFirstPVETargetOfLevel(int level)
	{
		// Returns the first match in list order, or null when no target has that level.
		foreach (Target target in _pveTargets)
		{
			if (target.Level == level)
			{
				return target;
			}
		}
		return null;
	}
}
