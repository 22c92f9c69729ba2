/*
 * Draws and tracks the path lines on the world map: at most one planning path, plus army and
 * public paths keyed by id, each a UIPath that follows map zoom changes. Paths go from the player
 * location through PathSystemManager and are converted between pathfinder nodes, which are offsets
 * from the matrix top-left, and absolute MapPoints. PopulatePathfindingMatrix must run before any
 * planning path is made, because it sets the player location, fills the matrix and sets
 * PathFinderReady. A single info panel for a clicked path marker is kept in _markerPanel and
 * _pathId, and it is hidden on a background click or when its path is removed. Static caches hold
 * precomputed paths from the home region to its enabled portals and are shared by every instance.
 */
#region

using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Api;
using Belvevik.Shared.Utility;
using UnityEngine;

#endregion

public class UIPathManager
{
    /// <summary>
    /// Start tile for every path search here; set by PopulatePathfindingMatrix or the property.
    /// </summary>
    private MapPoint _playerLocationPoint = null;
    public MapPoint PlayerLocationPoint
    {
      get { return _playerLocationPoint; }
      set { _playerLocationPoint = value; }
    }
    /// <summary>
    /// The single planning path, or null; MakePlanningPath replaces it and ClearPlannedPath
    /// unsubscribes it from zoom before dropping it.
    /// </summary>
    private UIPath _planningPath = null;
    private GameObject _pathtilesGroup = null;
    private MapTouchCapture _mapControl = null;
    private PathSystemManager _pathSystemManager = null;
    /// <summary>
    /// Keyed by path id, which UpdatePathMarker and CreateInfo treat as a battle id; each entry is
    /// subscribed to OnZoomValueChanged, so removal must also unsubscribe it.
    /// </summary>
    private Dictionary<string, UIPath> _nonPlanningPaths = new Dictionary<string, UIPath>();
    /// <summary>
    /// Multicast callbacks run on a marker click before the info panel is built.
    /// </summary>
    private OnMarkerInfoClickHandler _markerClickMethod = null;
    private WatchTowerManager _watchTowerManager = null;

    /// <summary>
    /// False until PopulatePathfindingMatrix finishes, and CreatePlanningPathToTarget returns -1
    /// while it is false.
    /// </summary>
    public bool PathFinderReady { get; protected set; }
    private Material _lineMaterial;

    private float _tileWidth;
    private float _tileHeight;
    private Vector3 _tileScale;

    private WorldMapManager _worldmapManager;

    /// <summary>
    /// The info panel now shown and the id of the path it describes; HideMarkerInfo resets both
    /// together.
    /// </summary>
    private GameObject _markerPanel = null;
    private string _pathId = string.Empty;
    
    public delegate void OnMarkerInfoClickHandler(GameObject marker);

    private Belvevik.StateManager.API.IUIStateManager _stateManager;

    public UIPathManager(WorldMapManager worldmapManager ,GameObject pathtilesGroup, MapTouchCapture mapControl, Material lineMaterial, float tileWidth, float tileHeight, WatchTowerManager watchTowerManager)
	{
        _stateManager = ClientSingleton.Instance.UIStateManager;

        // NOTE: Changing behaviour of VectorLine GUI to non-zoom, since our UI_CameraMap and Terrain_CameraMap
        // are rendering in a post-processed RenderTexture 
        Camera mapCamera = Camera.allCameras[0].name.Equals("CameraMap") ? Camera.allCameras[0] : Camera.allCameras[1];
        Vectrosity.VectorLine.SetCamera(mapCamera);
        Vectrosity.VectorLine.SetCamera3D(mapCamera);

        _worldmapManager = worldmapManager;
        _tileWidth = tileWidth;
        _tileHeight = tileHeight;
        // Z stays 1 so that only the on-map width and height of each tile scale the path graphics.
        _tileScale = new Vector3(_tileWidth, _tileHeight, 1);
        _lineMaterial = lineMaterial;
		_pathSystemManager = new PathSystemManager();
        _pathtilesGroup = pathtilesGroup;
		_mapControl = mapControl;
		PathFinderReady = false;
        _watchTowerManager = watchTowerManager;

        // A click on empty map closes any open marker panel.
        Utilities.RegisterBackgroundTouchClickHandler(BackgroundClick);

        // Static event: any watchtower change recomputes detection for the public paths of this
        // instance.
        WatchTowerManager.OnWatchTowerChangeDelegate += RecalcPublicPathsDetectionPoint;
	}

    /// <summary>
    /// The cache is filled only while empty, so after ClearPortalPathCache the next
    /// PopulatePathfindingMatrix on the home region fills it again.
    /// </summary>
    public static List<TravelPath> s_cachedHomePortalPaths = new List<TravelPath>();
    public static Dictionary<MapPoint, MapPoint> s_cachedHomePortalRegions = new Dictionary<MapPoint, MapPoint>();

    public static void ClearPortalPathCache()
    {
        s_cachedHomePortalPaths.Clear();
        s_cachedHomePortalRegions.Clear();
    }

    ~UIPathManager()
    {
        _markerClickMethod = null;
        _watchTowerManager = null;
        _planningPath = null;
        if (_nonPlanningPaths != null)
        {
            _nonPlanningPaths.Clear();
            _nonPlanningPaths = null;
        }
        _worldmapManager = null;
        _mapControl = null;
        _pathSystemManager = null;
        _stateManager = null;
    }

    /// <summary>
    /// Clears and unsubscribes every army path and closes the panel; the planning path is left
    /// alone.
    /// </summary>
    public void ClearAllPaths()
    {
        HideMarkerInfo();
        foreach(var key in _nonPlanningPaths.Keys)
        {
            _nonPlanningPaths[key].ClearPath();
            _mapControl.OnZoomValueChanged -= _nonPlanningPaths[key].ZoomValueChanged;
        }
        _nonPlanningPaths.Clear();
    }

    /// <summary>
    /// Removing first keeps a handler from being added twice; justRemove true only unsubscribes,
    /// and null is ignored.
    /// </summary>
    public void RegisterMarkerInfoClickHandler(OnMarkerInfoClickHandler callback, bool justRemove)
    {
        if (callback != null)
        {
            _markerClickMethod -= callback;
            if(!justRemove)
                _markerClickMethod += callback;
        }
    }

    /// <summary>
    /// Searches from the player location; returns null when the target or the path system is null.
    /// </summary>
    public TravelPath GetTravelPath(MapPoint p)
    {
        if (_pathSystemManager != null && p != null)
        {
            return NodesToTravelPath(_pathSystemManager.FindPathBetweenTiles(_playerLocationPoint, p), _pathSystemManager.MatrixTopLeft);
        }
        return null;
    }

    public TravelPath GetTravelPath(Tile target)
    {
        if (_pathSystemManager != null && target != null)
        {
            return NodesToTravelPath(_pathSystemManager.FindPathBetweenTiles(_playerLocationPoint, new MapPoint(target.X, target.Y)), _pathSystemManager.MatrixTopLeft);
        }
        return null;
    }

    public TravelPath GetTravelPathFromPoint(MapPoint target)
    {
        if (_pathSystemManager != null)
        {
            return NodesToTravelPath(_pathSystemManager.FindPathBetweenTiles(_playerLocationPoint, target), _pathSystemManager.MatrixTopLeft);
        }
        return null;
    }

    /// <summary>
    /// Nodes are offsets from matrixTopLeft and are read from last to first. For example, top-left
    /// (100,50) and nodes [(3,4),(2,4)] give points [(102,54),(103,54)]. An empty node list gives
    /// an empty TravelPath, not null.
    /// </summary>
    public static TravelPath NodesToTravelPath(PathFinderResult pathFinderResult, MapPoint matrixTopLeft)
    {
        if(pathFinderResult == null || matrixTopLeft == null)
        {
            return null;
        }
        var nodes = pathFinderResult.Nodes;
        if (nodes == null)
        {
            return null;
        }
        
        //convert pathsystem to travelpath
        var travelPath = new List<MapPoint>();
        if (nodes.Count > 0)
        {
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                travelPath.Add(new MapPoint((matrixTopLeft.X + nodes[i].X), (matrixTopLeft.Y + nodes[i].Y)));

            }
        }
        return new TravelPath(travelPath);

    }

    /// <summary>
    /// Builds a node chain from the last point back to the first, stepping one tile at a time, and
    /// diagonally while both axes differ. Each node's X,Y is its tile and PX,PY is the next tile
    /// toward the first point. Example with top-left (0,0) and points [(10,10),(12,11)]: the nodes
    /// are (12,11)-&gt;(11,10), (11,10)-&gt;(10,10), then (10,10), which has no PX,PY set.
    /// </summary>
    private List<PathFinderNode> PointsToNodes(List<MapPoint> travelPath, MapPoint matrixTopLeft)
    {
        if (travelPath.Count < 2)
        {
            //no PathSystem, only 0 or 1 points and thus no path
            return null;
        }

        var nodes = new List<PathFinderNode>();
        //convert travelpath to pathsystem
        PathFinderNode pfNode = new PathFinderNode();
        pfNode.PX = travelPath[travelPath.Count - 1].X - matrixTopLeft.X;
        pfNode.PY = travelPath[travelPath.Count - 1].Y - matrixTopLeft.Y;

        int x = 0;
        int y = 0;
        // The last point only seeds x and y; steps are produced for each earlier point, starting
        // from the point after it.
        for (int i = travelPath.Count - 1; i >= 0; i--)
        {
            var p = travelPath[i];
            if (i != travelPath.Count - 1)
            {
                while (x != p.X || y != p.Y)
                {
                    if (x < p.X)
                    {
                        x++;
                    }
                    else
                    {
                        if (x > p.X)
                        {
                            x--;
                        }
                    }
                    if (y < p.Y)
                    {
                        y++;
                    }
                    else
                    {
                        if (y > p.Y)
                        {
                            y--;
                        }
                    }
                    PathFinderNode newNode = new PathFinderNode();
                    newNode.X = pfNode.PX;
                    newNode.Y = pfNode.PY;
                    newNode.PX = x - matrixTopLeft.X;
                    newNode.PY = y - matrixTopLeft.Y;
                    nodes.Add(newNode);
                    pfNode = newNode;
                }
            }
            x = p.X;
            y = p.Y;
        }
        // The closing node is the first point; two identical points therefore give one node, which
        // callers reject.
        PathFinderNode newNode2 = new PathFinderNode();
        newNode2.X = travelPath[0].X - matrixTopLeft.X;
        newNode2.Y = travelPath[0].Y - matrixTopLeft.Y;
        nodes.Add(newNode2);
        return nodes;
    }

    /// <summary>
    /// The order matters: the portal cache needs the player location and the filled matrix, and the
    /// ready flag is set last.
    /// </summary>
    public void PopulatePathfindingMatrix(Grid grid, MapPoint centerPoint)
    {
        _playerLocationPoint = centerPoint;
        _pathSystemManager.PopulatePathfindingMatrix(grid, centerPoint);
        CacheHomePortalPaths(grid, _worldmapManager.MyRegion);
        PathFinderReady = true;
    }
    
    /// <summary>
    /// Guards CacheHomePortalPaths against running again while it is filling the cache.
    /// </summary>
    private bool _preCalcingPaths = false;

    private void CacheHomePortalPaths(Grid grid, MapPoint homeRegion)
    {
        // Runs only for the home region and only when the static cache is empty.
        if (grid.Region == homeRegion && s_cachedHomePortalPaths.Count == 0 && !_preCalcingPaths)
        {
            _preCalcingPaths = true;
            List<PortalTile> portalTiles = new List<PortalTile>();
            // Upper bounds are exclusive, so the lower-right row and column are not scanned.
            for (int y = grid.BoundsUpperLeft.Y; y < grid.BoundsLowerRight.Y; y++)
            {
                for (int x = grid.BoundsUpperLeft.X; x < grid.BoundsLowerRight.X; x++)
                {
                    Tile t = grid.At(x, y);
                    if (t != null && t.IsPortal())
                    {
                        portalTiles.Add(t as PortalTile);
                    }
                }    
            }

            // The player terms cancel, leaving MatrixTopLeft minus BoundsUpperLeft; for example 40
            // - 32 = 8. Adding this to points built from BoundsUpperLeft gives MatrixTopLeft plus
            // each node.
            int matrixTopOffsetX = _pathSystemManager.MatrixTopLeft.X - _playerLocationPoint.X - (grid.BoundsUpperLeft.X - _playerLocationPoint.X);
            int matrixTopOffsetY = _pathSystemManager.MatrixTopLeft.Y - _playerLocationPoint.Y - (grid.BoundsUpperLeft.Y - _playerLocationPoint.Y);

            foreach(Tile t in portalTiles)
            {
                (t as PortalTile).UpdateEnabledState();
                if ((t as PortalTile).IsEnabled())
                {
                    var pathFinder = _pathSystemManager.FindPathBetweenTiles(_playerLocationPoint, t.Point);
                    var travelPath = NodesToTravelPath(pathFinder, grid.BoundsUpperLeft);
                    if (travelPath == null)
                    {
                        continue;
                    }
                    // HACK - These travel paths are in the map coordinates, so adjust fo offsets (we need the relative positions)
                    for (int i = 0; i < travelPath.Points.Count; i++)
                    {
                        MapPoint adjustedPoint = travelPath.Points[i];
                        travelPath.Points[i] = new MapPoint(adjustedPoint.X + matrixTopOffsetX, adjustedPoint.Y + matrixTopOffsetY);
                    }
                    s_cachedHomePortalPaths.Add(travelPath);
                    // Dictionary.Add throws on a duplicate portal point; each portal is visited
                    // once, and this runs only while the cache is empty.
                    s_cachedHomePortalRegions.Add(t.Point, (t as PortalTile).Region);
                }
            }
            _preCalcingPaths = false;
        }
    }

    /// <summary>
    /// Returns the path length, or -1 when not ready or when nothing is found. With a portal, the
    /// search runs from endTilePos to the portal instead of from the player. A path is drawn only
    /// when it has more than one node; otherwise the old planning path stays.
    /// </summary>
    public float CreatePlanningPathToTarget(MapPoint endTilePos, MapPoint portal)
    {
        float cost = -1f;
		if (PathFinderReady) 
        {
            PathFinderResult result = null;
            // Marks the player location in red for debugging.
            DynamicTileRender.AddDebugPoint(_playerLocationPoint, Color.red);

            if(portal == null)
            {
                result = _pathSystemManager.FindPathBetweenTiles(_playerLocationPoint, endTilePos);
            }
            else
            {
                result = _pathSystemManager.FindPathBetweenTiles(endTilePos, portal);
            }
			
			if (result != null) 
            {
                cost = result.Length;
				List<PathFinderNode> pathPoints = result.Nodes;
                if (pathPoints != null && pathPoints.Count > 1)
                {   
					MakePlanningPath(pathPoints, _pathSystemManager.MatrixTopLeft, _pathtilesGroup);
                }
			}
		}
        return cost;
    }

    /// <summary>
    /// Only public outgoing and returning paths have a detection point, so other types are skipped.
    /// </summary>
    private void RecalcPublicPathsDetectionPoint(MapPoint kingdomLocation, float r1)
    {
        foreach(UIPath uiPath in _nonPlanningPaths.Values)
        {
            if (uiPath.PathDisplayType == UIPath.PathType.PublicOutgoing || uiPath.PathDisplayType == UIPath.PathType.PublicReturning)
            {
                uiPath.RecalcPublicPathDetectionPoint(kingdomLocation, r1, _worldmapManager.GetTowerClick().IsCurrentPlayerKing());
            }
        }
    }

    /// <summary>
    /// The marker counts as detected when a watchtower saw it or when the current player is king.
    /// If the open panel shows this path, the path is detected and the panel has no extra info yet,
    /// the extra info is revealed for undetected incoming or public paths.
    /// </summary>
    public void UpdatePathMarker(string battleId, bool isReturning, float progress, long remainingTime, bool watchTowerDetected)
    {
        if (_nonPlanningPaths.ContainsKey(battleId))
        {
            UIPath uiPath = _nonPlanningPaths[battleId] as UIPath;
            uiPath.UpdateMarkerPosition( progress, remainingTime, (watchTowerDetected || _worldmapManager.GetTowerClick().IsCurrentPlayerKing()));
            if (_markerPanel != null)
            {
                if (_pathId.Equals(battleId))  
                {
                    if (uiPath.Detected)
                    {
                        MapBackgroundPanel panel = _markerPanel.GetComponent<MapBackgroundPanel>();
                        GameObject widget = panel.GetMainWidget();
                        if (widget != null)
                        {
                            ArmyMarkerMainPanel main = widget.GetComponent<ArmyMarkerMainPanel>();
                            if (!panel.HasExtraInfoWidget() && (uiPath.PathDisplayType == UIPath.PathType.IncomingUndetected ||
                                uiPath.PathDisplayType == UIPath.PathType.PublicOutgoing ||
                                uiPath.PathDisplayType == UIPath.PathType.PublicReturning))
                            {
                                main.ShowExtraInfo();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public UIPath GetPath(string pathId)
    {
        if (_nonPlanningPaths.ContainsKey(pathId))
        {
            UIPath uiPath = _nonPlanningPaths[pathId] as UIPath;
            return uiPath;
        }
        return null;
    }

    public void ClearPlannedPath()
    {
        if (_planningPath != null)
        {
            _planningPath.ClearPath();
            _mapControl.OnZoomValueChanged -= _planningPath.ZoomValueChanged;
            _planningPath = null;
        }
    }

	
	/// <summary>
	/// Closes the info panel first when it belongs to this path, then clears, unsubscribes and
	/// removes the path.
	/// </summary>
	public void RemovePath(string pathId)
    {
		if (_nonPlanningPaths.ContainsKey(pathId)) 
        {
            if (_markerPanel != null && _markerPanel.GetComponent<MapBackgroundPanel>().Id.Equals(pathId))
            {
                HideMarkerInfo();
            }
            
			_nonPlanningPaths[pathId].ClearPath();
            _mapControl.OnZoomValueChanged -= _nonPlanningPaths[pathId].ZoomValueChanged;
            _nonPlanningPaths.Remove(pathId);
		}
	}
	
    /// <summary>
    /// Returns the live dictionary, so changes made by callers change what this manager tracks.
    /// </summary>
    public Dictionary<string, UIPath> GetAllArmyPaths()
    {
        return _nonPlanningPaths;
    }

    /// <summary>
    /// Always replaces any previous planning path.
    /// </summary>
    public void MakePlanningPath(List<PathFinderNode> pathPoints, MapPoint matrixTopLeft, GameObject parentGroup)
    {
        ClearPlannedPath();
        _planningPath = new UIPath(pathPoints, UIPath.PathType.Planning, "Planning", matrixTopLeft, parentGroup, _lineMaterial, _tileScale);
        _mapControl.OnZoomValueChanged += _planningPath.ZoomValueChanged;
    }

    /// <summary>
    /// Dictionary.Add throws if pathId is already present; the AddArmyPath methods check for this
    /// first.
    /// </summary>
    public void MakePathWithoutMarker(List<PathFinderNode> pathPoints, UIPath.PathType pathType, string pathId, MapPoint matrixTopLeft, GameObject parentGroup)
    {
        UIPath uiPath = new UIPath(pathPoints, pathType, pathId, matrixTopLeft, parentGroup, _lineMaterial, _tileScale);
        _mapControl.OnZoomValueChanged += uiPath.ZoomValueChanged;
        _nonPlanningPaths.Add(pathId, uiPath);
    }

    public GameObject MakePathWithMarker(List<PathFinderNode> pathPoints, UIPath.PathType pathType, string pathId, MapPoint matrixTopLeft, GameObject parentGroup, PathMarkerData pathMarkerData)
    {
        UIPath uiPath = new UIPath(pathPoints, pathType, pathId, matrixTopLeft, parentGroup, _lineMaterial, _tileScale);
        _mapControl.OnZoomValueChanged += uiPath.ZoomValueChanged;
        _nonPlanningPaths.Add(pathId, uiPath);
        UIPathMarker marker = uiPath.AddMarker(pathMarkerData, _mapControl.GetZoom());
        UIEventListener mEvt = UIEventListener.Get(marker.gameObject);
        // Removing before adding leaves exactly one click handler on the marker.
        mEvt.onClick -= OnMarkerClicked;
        mEvt.onClick += OnMarkerClicked;
        
        // Public paths need their detection point computed at once from the current watchtower
        // data.
        if (pathType == UIPath.PathType.PublicOutgoing || pathType == UIPath.PathType.PublicReturning)
        {
            uiPath.RecalcPublicPathDetectionPoint(_watchTowerManager.KingdomLocation, _watchTowerManager.R1, _worldmapManager.GetTowerClick().IsCurrentPlayerKing());
        }

        // Incoming paths that were detected from the start are flagged so that marker updates
        // treat them as seen.
        if (pathType == UIPath.PathType.IncomingDetected)
        {
            uiPath.Detected = true;
        }

        return marker.gameObject;
    }

    /// <summary>
    /// An id that matches an incoming attack is removed once that attack stops travelling, and the
    /// other lists are ignored for it. Any other id stays only if it appears in one of the five id
    /// lists. The planning path is not in the dictionary and is never touched.
    /// </summary>
    public void RemoveFinishedArmyPaths(List<string> travellingArmyIds, List<string> attackingArmyIds, List<string> gatheringArmyIds, List<string> returningArmyIds, List<IBattle> allIncomingAttacks, List<string> publicPathIds)
    {


        // Keys are copied because RemovePath changes the dictionary during the loop.
        List<string> keys = new List<string>(_nonPlanningPaths.Keys);
        foreach (string id in keys)
        {
            bool founded = false;
            foreach (IBattle b in allIncomingAttacks)
            {
                if (id.Equals(b.Id()))
                {
                    if (!b.IsTravelling())
                    {
                        RemovePath(id);
                    }
                    founded = true;
                    break;
                }
            }
            if(!founded && !travellingArmyIds.Contains(id) && !attackingArmyIds.Contains(id) && !gatheringArmyIds.Contains(id) && !returningArmyIds.Contains(id) && !publicPathIds.Contains(id))
            {
                RemovePath(id);
            }
        }
    }

    private void HideMarkerInfo()
    {
        if (_markerPanel != null)
        {
            _stateManager.HideUI(_markerPanel);
            _markerPanel = null;
            _pathId = string.Empty;
        }
        // Object tracking stops even when no panel was open.
        _mapControl.StopTrackingObject();
    }

    private void BackgroundClick()
    {
        HideMarkerInfo();
    }

    public void ShowInfo(GameObject marker)
    {
        OnMarkerClicked(marker);
    }

    public bool IsShowingInfo(string id)
    {
        return (_markerPanel != null && _pathId.Equals(id));
    }

    /// <summary>
    /// External callbacks run first, then a new panel is built for the marker.
    /// </summary>
    public void OnMarkerClicked(GameObject marker)
    {
        if (_markerClickMethod != null)
        {
            _markerClickMethod(marker);
        }
        CreateInfo(marker);
    }

    private void CreateInfo(GameObject marker)
    {
        UIPathMarker pathMarker = marker.GetComponent<UIPathMarker>();
        PathMarkerData pathMarkerData = pathMarker.PathMarkerData;
         
        UIPath uiPath = null;
        if(pathMarkerData.IsIncoming() && this._nonPlanningPaths.ContainsKey(pathMarkerData.Battle.Id()))
        {
            uiPath = this._nonPlanningPaths[pathMarkerData.Battle.Id()] as UIPath;
        }

        MapBackgroundPanel.InitArgs args = new MapBackgroundPanel.InitArgs();
        args.infoAlignment = MapBackgroundPanel.ExtraInfoAlignment.APPEAR_ON_RIGHT;
        args.icon = string.Empty;
        string attacker = string.Empty;
        bool perceived = false;
        bool showExtraInfo = false;
        // Incoming armies show their attacker, count as perceived only when detected, and get
        // extra info only while undetected. Public paths use their own detection flag, and own
        // armies are always perceived with extra info.
        if(pathMarkerData.IsIncoming() || pathMarkerData.IsDetectedIncoming())
        {
            attacker = pathMarkerData.Battle.GetAttackerUserId();
            perceived = pathMarkerData.IsDetectedIncoming();
            showExtraInfo = !pathMarkerData.IsDetectedIncoming();
        }
        else if(pathMarkerData.PublicPath != null)
        {
            attacker = pathMarkerData.PublicPath.Attacker;
            perceived = pathMarkerData.PublicDetected;
            showExtraInfo = true;
        }
        else
        {
            attacker = pathMarkerData.OurKingdomId;
            perceived = true;
            showExtraInfo = true;
        }


        GameObject widget = Utilities.InstantiatePrefab("ArmyMarkerMainPanel");
        ArmyMarkerMainPanel widgetScript = widget.GetComponent<ArmyMarkerMainPanel>();
        widgetScript.SetData( attacker
                            , pathMarkerData.GetCommanderId()
                            , perceived
                            , showExtraInfo ? ArmyMarkerMainPanel.ExtraInfoType.UNIT_WIDGET : ArmyMarkerMainPanel.ExtraInfoType.NONE);

        args.mainWidget = widget.GetComponent<ArmyMarkerMainPanel>();
        // The arrow background goes only with panels that carry the extra unit widget.
        args.bg = showExtraInfo ? MapBackgroundPanel.BackgroundType.NORMAL_WITH_ARROW : MapBackgroundPanel.BackgroundType.NORMAL;

        this._pathId = pathMarkerData.PathId; 

        // When the state manager cannot create the panel, the widget prefab is destroyed so it
        // does not linger.
        _markerPanel = _stateManager.InstantiateUI("MapBackgroundPanel", args);
        if (_markerPanel == null)
        {
            Object.Destroy(widgetScript.gameObject);
            widgetScript = null;
            return;
        }
        widgetScript.MapPanel = _markerPanel.GetComponent<MapBackgroundPanel>();
        (_markerPanel.GetComponent<MapBackgroundPanel>() as MapBackgroundPanel).Id = this._pathId;
        _stateManager.ShowUI(_markerPanel);
    }

    private void OnRecallBattle(int commanderId)
    {
        HideMarkerInfo();
    }

    /// <summary>
    /// Ignores an id already present or a null path. Fewer than two points, or points that collapse
    /// to a single node, draw nothing. showMarkerInfo opens the panel as if the marker had been
    /// clicked.
    /// </summary>
    public void AddArmyPathWithMarker(List<MapPoint> path, UIPath.PathType type, string pathId, PathMarkerData pathMarkerData, bool showMarkerInfo = false)
    {
        if (!_nonPlanningPaths.ContainsKey(pathId) && path != null)
        {
            var nodes = PointsToNodes(path, _pathSystemManager.MatrixTopLeft);
            if (nodes != null && nodes.Count > 1)
            {
                GameObject marker = MakePathWithMarker(nodes, type, pathId, _pathSystemManager.MatrixTopLeft, _pathtilesGroup, pathMarkerData);

                if (showMarkerInfo)
                {
                    ShowInfo(marker);
                }
            } 
        }
    }

    /// <summary>
    /// Same checks as AddArmyPathWithMarker, but no marker or click handling is attached.
    /// </summary>
    public void AddArmyPathWithoutMarker(List<MapPoint> path, UIPath.PathType type, string pathId)
    {
        if (!_nonPlanningPaths.ContainsKey(pathId) && path != null)
        {
            var nodes = PointsToNodes(path, _pathSystemManager.MatrixTopLeft);

            if (nodes != null && nodes.Count > 1)
            {
                MakePathWithoutMarker(nodes, type, pathId, _pathSystemManager.MatrixTopLeft, _pathtilesGroup);
            }
        }
    }
}
