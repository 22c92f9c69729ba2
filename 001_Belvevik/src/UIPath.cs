using System;
using System.Linq;
using System.Collections.Generic;
using Vectrosity;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Lumberjack;
using UnityEngine;

/// <summary>
/// Class defining a path in the world map.
/// </summary>
public class UIPath
{
	#region attributes.
	
	Vector3 _lineOffset = Vector3.zero;
	GameObject _pathGo;
	Material _lineMaterial;
	Vector3 _tileScale = Vector3.zero;
	Vector3 _startPoint; // 3D point where the path starts
    Vector3 _endPoint; // 3D point where the path ends
    VectorLine _myLine; // The vectrosity line
    VectorLine _myCircle1; // Circle in the start point of the line
    VectorLine _myCircle2; // Circle in the end point of the line
    float _detectedProgressPoint = -2f; //this point (progress) in the line will detect a watchtower or a kingdom
	
	PathType _pathType;
	Color[] _colors;
	string _pathId;
	UIPathMarker _markerComponent; //marker (commander) for moving the path
	GameObject _parentGroup;
	Vector3[] _linePoints;
	#endregion

	public UIPath(
		List<PathFinderNode> pathPoints, 
		PathType pathType, 
		string pathId, 
		MapPoint matrixTopLeft,
		GameObject parentGroup, 
        Material lineMaterial, 
        Vector3 tileScale)
	{
        // This clears any existing path object and marker before building the new path.
        ClearPath();

        // Tile coordinates become world points with Y negated, at a fixed depth of -2. The circles
        // use the unshortened end tiles.
        _startPoint = new Vector3(matrixTopLeft.X + pathPoints[0].X, -(matrixTopLeft.Y + pathPoints[0].Y), -2f);
        _endPoint = new Vector3(matrixTopLeft.X + pathPoints[pathPoints.Count - 1].X, -(matrixTopLeft.Y + pathPoints[pathPoints.Count - 1].Y), -2f);
		StartTilePosition = new MapPoint(matrixTopLeft.X + pathPoints[0].X,matrixTopLeft.Y + pathPoints[0].Y);
        EndTilePosition = new MapPoint(matrixTopLeft.X + pathPoints[pathPoints.Count - 1].X, matrixTopLeft.Y + pathPoints[pathPoints.Count - 1].Y);
        Detected = false;
        _linePoints = ConvertToVecor3Array(pathPoints, matrixTopLeft, true);
        _pathId = pathId;
        _pathType = pathType;
        _parentGroup = parentGroup;
		// Each path gets its own copy of the material, because UpdateMarkerPosition scrolls
		// mainTextureOffset and would otherwise move every path that shares it.
		_lineMaterial = new Material(lineMaterial);
        _tileScale = tileScale;

        Make3dPath();
	}
	
	#region consts
	/// <summary>
	/// Path type for coloring the path (and maybe another purposes)
	/// </summary>
	public enum PathType
	{
		Planning,
		Travelling, //attack/ travel with char
		Attacking, //attack with army
		Gathering, //gather/ station
		Returning, //returning to dom from gather/station/attack
		IncomingDetected, //incoming with army, already detected and published by watchtower
		IncomingUndetected, //incoming with army, watchtower still cant detect
        PublicOutgoing,
        PublicReturning
	}

    public PathType PathDisplayType
    {
        get
        {
            return _pathType;
        }
    }

    public string PathId
    {
        get
        {
            return _pathId;
        }
    }

    public MapPoint StartTilePosition { get; private set; }
    public MapPoint EndTilePosition { get; private set; }

    public bool Detected { get; set; }

	#endregion

    #region update methods
    public void ZoomValueChanged(float zoom)
    {
        // The marker is counter-scaled so it keeps its screen size. For example, zoom 2 gives
        // scale 0.5. Zero or negative zoom falls back to 1.
        float scale = (zoom > 0) ? (1 / zoom) : 1;

        if (_markerComponent != null)
        {
            _markerComponent.gameObject.transform.localScale = new Vector3(scale, scale, 1);
        }
    }

    /// <summary>
    /// Updates the marker within the path as progress goes by.
    /// </summary>
    /// <param name="progress">the current progress in the path, when 0 (0%) this is when the path starts, when 1 (100%) this is when the path finishes.</param>
    /// <param name="travelTimeMilliseconds">the time (in miliseconds) remaining to travel the path </param>
    /// <param name="watchTowerDetected">True if a watchtower has detected this path</param>
    public void UpdateMarkerPosition(float progress, long travelTimeMilliseconds, bool watchTowerDetected)
    {
        //random check when teleporting after re-conection in some cases progress was beyond 1
        progress = Mathf.Clamp01(progress);

        if (_markerComponent != null)
        {
            //for returning paths get progress from milliseconds
            if (_markerComponent.PathMarkerData.IsReturning())
            {
                CommanderData commanderDataToMount = _markerComponent.PathMarkerData.CommanderData;
                long totalTripTimeInMilliseconds = commanderDataToMount.TravelTimeMiliseconds(this._linePoints.Length);
                // Returning paths take progress from the remaining time, not from the argument.
                // For example, a 10000 ms total trip with 2500 ms left gives 1 - 0.25 = 0.75.
                progress = 1 - (float)((double)travelTimeMilliseconds / (double)totalTripTimeInMilliseconds);
            }

            //Determine the speed of the commander/troops through the path. Needed when we receive a lat position so we can interpolate positions between server ticks.
			_markerComponent.PathMarkerData.Progress = progress;
            _markerComponent.PathMarkerData.TravelTimeMilliseconds = travelTimeMilliseconds;
            
            float widthTexture = 0.005f;

            float progressPath = progress;
            if (_pathType != PathType.Returning && _pathType != PathType.PublicReturning)
            {
                // Non-returning paths run along the line from end to start, so the line position
                // is inverted. For example, progress 0.3 becomes 0.7 along the line.
                progressPath = (1 - progress);
            }
            else
            {
                // A negative step scrolls the texture the other way, so the dashes follow the
                // direction of travel.
                widthTexture *= -1;
            }

            if (_pathType == PathType.PublicOutgoing)
            {
                // Outgoing public paths count as detected once the marker passes the detection
                // point. A point of -2 means no intersection, so this test never passes. A point
                // of 1 (king) passes for every position below the end.
                watchTowerDetected = progressPath < _detectedProgressPoint;
            }
            else if (_pathType == PathType.PublicReturning)
            {
                // Returning public paths count as detected whenever any detection point was found.
                // The position on the line does not matter.
                watchTowerDetected = _detectedProgressPoint >= 0f; // a detected value is >= 0
            }

            _lineMaterial.mainTextureOffset = new Vector2(NGUIMath.Wrap01(_lineMaterial.mainTextureOffset.x + widthTexture), _lineMaterial.mainTextureOffset.y);

            //progress position update with interpolation
			Vector3 position = _lineOffset + _myLine.GetPoint3D01(progressPath)*_tileScale.x;
			// The marker is kept at z 0, while the line sits at its own depth from the offset and
			// the -2 points.
			position.z = 0f;
			
			_markerComponent.gameObject.transform.localPosition = position;
            // The local position is divided by the tile scale to get back to tile coordinates. Y
            // is negated because map rows grow downward while world Y grows upward.
            bool isMarkerInCurrentGrid = WorldMapManager.IsPointInCurrentGrid(new MapPoint((int)(position.x / _tileScale.x), (int)(-position.y / _tileScale.x)));
            _markerComponent.IsInCurrentGrid = isMarkerInCurrentGrid;

            //If the line has been detected, AND has not been sent to that path yet, then draw a dotted line and circle and send the change to the object
            if (Detected != watchTowerDetected)
            {
                // Only public path types take the detection flag passed in. For other types,
                // Detected changes only through its setter.
                if (_pathType == PathType.PublicOutgoing || _pathType == PathType.PublicReturning)
                {
                    Detected = watchTowerDetected;
                }

                // On detection, the whole line is drawn again (drawStart 0), replacing the partial
                // window drawn while undetected.
                if (Detected)
                {
                    _markerComponent.PathMarkerData.PublicDetected = true;

                    Color c = Utilities.IncomingDetectedPathColor;
                    if (_pathType== PathType.PublicOutgoing || _pathType == PathType.PublicReturning)
                    {
                        c = Utilities.PassingWatchTowerPathColor;
                    }

                    _myLine.SetColor(c);
                    _myLine.drawStart = 0;
                    _myLine.drawEnd = _myLine.GetSegmentNumber();
                    _myLine.Draw3D();


                    // Each segment needs one colour, so the array holds one less than the number
                    // of points. Segments outside the current grid get alpha 0.
                    Color[] newColors = new Color[_myLine.points3.Length - 1];
                    for (int n = 0; n < _myLine.points3.Length - 1; n++)
                    {
                        bool isInCurrentGrid = WorldMapManager.IsPointInCurrentGrid(new MapPoint((int)_myLine.points3[n].x, (int)-_myLine.points3[n].y));
                        newColors[n] = SetColorAlpha(c, (isInCurrentGrid) ? c.a : 0f); 
                    }
                    _myLine.SetColorsSmooth(newColors);
                    _myLine.Draw3D();
					
                    _myCircle1.SetColor(c);
                    _myCircle1.Draw3D();
					
                    _myCircle2.SetColor(c);
                    _myCircle2.Draw3D();
                }

            }
            
            
            //If the line has not been detected yet, AND has not been sent to that path yet, keep the line only around the travelling points and send the change to the object 
            if (!Detected)
            {
                if (_pathType == PathType.IncomingUndetected || _pathType == PathType.PublicOutgoing || _pathType == PathType.PublicReturning)
                {
                    //draw only a few segments in some paths to help FPS 
                    int rad = 15;
                    int maxSegmentIndex = _myLine.GetSegmentNumber();
                    int endPoint = _myLine.GetSegmentIndexNearest01(progressPath);
                    // The visible window reaches 15 segments on each side of the marker and is
                    // clamped to the line's segment range.
                    int drawStart = Math.Max(0, endPoint - rad);
                    int drawEnd = Math.Min(maxSegmentIndex, endPoint + rad);

                    // The colour buffer is reallocated only when the segment count changes.
                    if (_colors == null || _colors.Length != maxSegmentIndex)
                    {
                        _colors = new Color[maxSegmentIndex];
                    }

                    // Colours are recomputed and the line redrawn only when the window has moved,
                    // which avoids a redraw on every update.
                    if (_myLine.drawStart != drawStart || _myLine.drawEnd != drawEnd)
                    {
                        for (int i = 0; i < maxSegmentIndex; i++)
                        {
                            if (i < drawStart || i > drawEnd)
                            {
                                _colors[i] = Utilities.HiddenPublicPathColor;
                            }
                            else
                            {
                                _colors[i] = Utilities.PublicPathColor;

                                //gradient on borders
                                if (i <= endPoint)
                                {
                                    // Alpha rises from 0 at drawStart to 0.6 at the marker. For
                                    // example, with drawStart 5, endPoint 20 and i = 12, alpha is
                                    // 7/15 × 0.6 = 0.28. A zero-width side uses alpha 0.
                                    _colors[i].a = Mathf.Lerp(0, 0.6f, ((endPoint - drawStart) > 0) ? (float)(i - drawStart) / (float)(endPoint - drawStart) : 0);
                                }
                                else
                                {
                                    // Alpha falls from 0.6 at the marker to 0 at drawEnd,
                                    // mirroring the ramp on the other side.
                                    _colors[i].a = Mathf.Lerp(0.6f, 0, ((drawEnd - endPoint) > 0) ? (float)(i - endPoint) / (float)(drawEnd - endPoint) : 0);
                                }
                            }

                            bool isMyPosInCurrentGrid = WorldMapManager.IsPointInCurrentGrid(new MapPoint((int)_myLine.points3[i].x, (int)-_myLine.points3[i].y));
                            // Segments outside the current grid are made fully transparent,
                            // whatever the gradient gave them.
                            _colors[i].a = (isMyPosInCurrentGrid) ? _colors[i].a : 0f; 
                        }
                        _myLine.SetColorsSmooth(_colors);
                        _myLine.drawStart = drawStart;
                        _myLine.drawEnd = drawEnd;
                        _myLine.Draw3D();
                    }
                }
            }
        }
    }
	#endregion

	#region auxiliar conversions methods
	/// <param name="path">List of path finder nodes to convert in array</param>
	/// <param name="matrixTopLeft">MapPoint with the left upper position of the matrix in the world</param>
	/// <param name="reduceVectorScaleOfEndPoints">If true then we pad(add) short vectors to the start and end points of the line to make the line smoother when drawing and also the sphere markers.</param>
	Vector3[] ConvertToVecor3Array(List<PathFinderNode> path, MapPoint matrixTopLeft, bool reduceVectorScaleOfEndPoints)
	{
		Vector3[] retVal = new Vector3[path.Count];
		for (int n=0; n < path.Count; n++)
		{
            if (reduceVectorScaleOfEndPoints && n == 0)
            {
                // The first point is pulled 40% toward its neighbour. For example, a neighbour one
                // tile to the right moves the start 0.4 to the right. This needs at least two
                // nodes.
                Vector2 v0 = new Vector2(path[1].X - path[0].X, path[1].Y - path[0].Y) * 0.4f;
                retVal[n] = new Vector3(matrixTopLeft.X + path[0].X + v0.x, -(matrixTopLeft.Y + path[0].Y + v0.y), -2f);
            }
            else if (reduceVectorScaleOfEndPoints && n == path.Count - 1)
            {
                // The last point is pulled 40% back toward the node before it, in the same way.
                Vector2 v1 = new Vector2(path[path.Count - 2].X - path[path.Count - 1].X, path[path.Count - 2].Y - path[path.Count - 1].Y) * 0.4f;
                retVal[n] = new Vector3(matrixTopLeft.X + path[path.Count - 1].X + v1.x, -(matrixTopLeft.Y + path[path.Count - 1].Y + v1.y), -2f);
            }
            else
            {
                retVal[n] = new Vector3(matrixTopLeft.X + path[n].X, -(matrixTopLeft.Y + path[n].Y), -2f);
            }
		}
		return retVal;
	}

    Color SetColorAlpha(Color c, float alpha)
    {
        return new Color(c.r, c.g, c.b, alpha);
    }

    #endregion
    /// <summary>
	/// Creates the path in 3d.
	/// </summary>
    private void Make3dPath()
    {
		int layerToAssign = LayerMask.NameToLayer("Map");
			
        _pathGo = new GameObject(_pathId);
        _pathGo.transform.parent = _parentGroup.transform;
        _pathGo.transform.localScale = Vector3.one;
        _pathGo.transform.localPosition = Vector3.zero;

        _lineOffset = Vector3.zero;
        Color pathColor;
        switch(_pathType)
        {
            case PathType.Travelling:
                // Each path type gets its own offset, so paths of different kinds between the same
                // tiles do not overlap.
                _lineOffset = new Vector3(-20, 20, -1);
                pathColor = Utilities.TravellingPathColor;
                break;

            case PathType.Attacking:
                _lineOffset = new Vector3(-20, 20, -1);
                pathColor = Utilities.AttackingPathColor;
                break;

            case PathType.Gathering:
                _lineOffset = new Vector3(5, -5, -1);
                pathColor = Utilities.StationedPathColor;
                break;

            case PathType.Returning:
                _lineOffset = new Vector3(20, -20, -1);
                pathColor = Utilities.ReturningPathColor;
                break;

            case PathType.IncomingUndetected:
                _lineOffset = new Vector3(-10, 10, -1);
                pathColor = Utilities.IncomingUndetectedPathColor;
                break;

            case PathType.IncomingDetected:
                _lineOffset = new Vector3(-10, 10, -1);
                pathColor = Utilities.IncomingDetectedPathColor;
                break;

            case PathType.PublicOutgoing:
            case PathType.PublicReturning:
                _lineOffset = new Vector3(-10, 10, -1);
                pathColor = Utilities.PublicPathColor;
                break;
            default:
                pathColor = Utilities.DefaultPathColor;
                break;
        }
        int n = _linePoints.Length;
        // The spline gets 8 points per path node, plus one, because a continuous line of N
        // segments needs N + 1 points.
        int maxPointsForLine = 8 * n;

        _myLine = new VectorLine("Path", new Vector3[maxPointsForLine + 1], _lineMaterial, 40f, LineType.Continuous);
        _myLine.vectorObject.transform.parent = _pathGo.transform;
        _myLine.vectorObject.transform.localPosition = _lineOffset;
        _myLine.vectorObject.transform.localScale = _tileScale;
        _myLine.joins = Joins.Weld;
        _myLine.maxWeldDistance = 10;
        _myLine.MakeSpline(_linePoints);
        _myLine.layer = layerToAssign;
        _myLine.SetColor(pathColor);
        _myLine.SetTextureScale(3);
        _myLine.Draw3D();


        Color[] colors = new Color[_myLine.points3.Length-1];
        for(int k = 0; k<_myLine.points3.Length-1; k++)
        {
            bool isInCurrentGrid = WorldMapManager.IsPointInCurrentGrid(new MapPoint((int)_myLine.points3[k].x, (int)-_myLine.points3[k].y));
            colors[k] = SetColorAlpha(pathColor, (isInCurrentGrid) ? pathColor.a : 0f); 
        }
        _myLine.SetColorsSmooth(colors);
        _myLine.Draw3D();



        bool isStartPointInCurrentGrid = WorldMapManager.IsPointInCurrentGrid(new MapPoint((int)_startPoint.x, (int)-_startPoint.y));

        Color startPointColor = pathColor;
        startPointColor = SetColorAlpha(startPointColor, (isStartPointInCurrentGrid) ? startPointColor.a : 0f); 

        _myCircle1 = new VectorLine("Circle1", new Vector3[32], _lineMaterial, 40f, LineType.Continuous);
        _myCircle1.vectorObject.transform.parent = _pathGo.transform;
        _myCircle1.vectorObject.transform.localPosition = Vector3.zero;
        _myCircle1.vectorObject.transform.localScale = _tileScale;
        _myCircle1.joins = Joins.Weld;
        _myCircle1.maxWeldDistance = 10;
        _myCircle1.MakeCircle(_startPoint,0.4f);
        _myCircle1.layer = layerToAssign;
        _myCircle1.SetColor(startPointColor);
        _myCircle1.SetTextureScale(3);
 
        bool isEndPointInCurrentGrid = WorldMapManager.IsPointInCurrentGrid(new MapPoint((int)_endPoint.x, (int)-_endPoint.y));

        Color endPointColor = pathColor;
        endPointColor = SetColorAlpha(endPointColor, (isEndPointInCurrentGrid) ? endPointColor.a : 0f); 

        _myCircle2 = new VectorLine("Circle2", new Vector3[32], _lineMaterial, 40f, LineType.Continuous);
        _myCircle2.vectorObject.transform.parent = _pathGo.transform;
        _myCircle2.vectorObject.transform.localPosition = Vector3.zero;
        _myCircle2.vectorObject.transform.localScale = _tileScale;
        _myCircle2.joins = Joins.Weld;
        _myCircle2.maxWeldDistance = 10;
        _myCircle2.MakeCircle(_endPoint ,0.4f);
        _myCircle2.layer = layerToAssign;
        _myCircle2.SetColor(endPointColor);
        _myCircle2.SetTextureScale(3);

		// These types stay hidden until detected, so their end circles are not drawn here. They
		// are drawn in UpdateMarkerPosition on detection.
		if (_pathType != PathType.IncomingUndetected && _pathType != PathType.PublicOutgoing && _pathType != PathType.PublicReturning)
        {
            _myCircle1.Draw3D();
           _myCircle2.Draw3D();
        }
    }

    public void RecalcPublicPathDetectionPoint(MapPoint myKingdomLocation, float watchTowerOuterRadius, bool isKing = false)
	{
        // With no kingdom location, the previous detection point is kept unchanged.
        if (myKingdomLocation == null)
		{
			return;
		}

        bool hasPathPointsIntersection = false;
        // The kingdom position uses map coordinates with Y pointing down, so the line points are
        // Y-negated to match.
        Vector2 myCircPos = new Vector2(myKingdomLocation.X, myKingdomLocation.Y);

        int linePointsCount = _linePoints.Length;
        // The loop stops at i = 1, so segment 0–1 is the last one tested, and index 0 is never
        // stored.
        int i = linePointsCount - 1; //goes from end to start
        for (; i > 0; i--)
        {
            hasPathPointsIntersection = IntersectLineCircle(
                myCircPos,
                watchTowerOuterRadius,
                new Vector2(_linePoints[i].x, -_linePoints[i].y),
                new Vector2(_linePoints[i - 1].x, -_linePoints[i - 1].y));
            if (hasPathPointsIntersection)
            {
                // The point is a fraction of the point count. For example, with 20 points and the
                // hit at i = 15, the point is 0.75. The loop runs from the end, so the hit with
                // the highest index wins.
                _detectedProgressPoint = (float)i / (float)(linePointsCount);
                break;
            }
        }

        if (!hasPathPointsIntersection)
            _detectedProgressPoint = -2f;

        if (isKing)
        {
            // For a king, the flag overrides any intersection result, and the whole path counts as
            // inside the detection area.
            _detectedProgressPoint = 1f;
        }
	}

	
	#region line intersection with circles

	public static Vector2 ClosestPointOnSegment(Vector2 circ_pos, Vector2 seg_a, Vector2 seg_b)
	{
		Vector2 seg_v = seg_b - seg_a;
		Vector2 circ_to_seg_a = circ_pos - seg_a;
		
		if (seg_v.magnitude <= 0)
		{
			Belvevik.Lumberjack.Logger.LogUi(LogLevel.DEBUG, "ClosestPointOnSegment Invalid segment length");
		}

		Vector2 seg_v_unit = seg_v / seg_v.magnitude;
		float proj = Vector2.Dot(circ_to_seg_a, seg_v_unit);
		// If the projection falls before seg_a, the nearest point is seg_a itself.
		if (proj <= 0)
		{
			return seg_a;
		}
		// If the projection falls past the segment's length, the nearest point is seg_b.
		if (proj >= seg_v.magnitude)
		{
			return seg_b;
		}
		Vector2 proj_v = seg_v_unit * proj;
		
		return proj_v + seg_a;
	}
	
	// Determine if a line segment intersects a circle.
	
	public static bool IntersectLineCircle(
		Vector2 circ_pos, float circ_rad,
		Vector2 seg_a, Vector2 seg_b)
	{
		Vector2 closest_point = ClosestPointOnSegment(circ_pos, seg_a, seg_b);
		Vector2 dist_v = circ_pos - closest_point;
		// A segment exactly at the radius still counts as intersecting, because only a strictly
		// greater distance returns false.
		if (dist_v.magnitude > circ_rad)
		{
			return false;
		}
		if (dist_v.magnitude <= 0)
		{
			Belvevik.Lumberjack.Logger.LogUi(LogLevel.WARN, "Circle's center is exactly on segment");
		}
		
		return true;
	}
	#endregion

	#region markers. 

	/// <summary>
	/// Adds the marker with commander.
	/// </summary>
	public UIPathMarker AddMarker(PathMarkerData markerData, float currentZoom)
	{
		if(_pathGo != null && markerData != null)
		{
			// Only one marker per path is kept, so any previous marker is destroyed first.
			if (_markerComponent != null)
			{
				//destroy previous marker
				GameObject.Destroy(_markerComponent.gameObject);
				_markerComponent = null;
			}
			
			// Planning paths never get a marker, so for them this returns null after any old
			// marker is destroyed.
			if (_pathType != PathType.Planning)
			{	
				GameObject marker = Utilities.InstantiatePrefab("MapMarker");
				marker.transform.parent = _pathGo.transform;	
				marker.transform.localScale = new Vector3(1f, 1f, 1f);
				marker.transform.localPosition = Vector3.zero;
				
				_markerComponent = marker.GetComponent<UIPathMarker>();
				_markerComponent.PathMarkerData = markerData;
                // The marker starts at the stored progress rather than 0. The false flag only
                // matters for non-public types, since public types recompute detection.
                UpdateMarkerPosition(markerData.Progress, markerData.TravelTimeMilliseconds, false); //update marker position (dont start it at zero progress) and calc teleport
            }
            ZoomValueChanged(currentZoom);
            return _markerComponent;
		}
        return null;
	}

    public UIPathMarker GetMarker()
    {
        return _markerComponent;
    }

	#endregion

    /// <summary>
    /// Clears this path.
    /// </summary>
    public void ClearPath()
    {
        if (_pathGo != null)
        {
            // The path object is detached from the map group before the line is destroyed.
            _pathGo.transform.parent = null;
            VectorLine.Destroy(ref _myLine, _pathGo);
        }

        if (_markerComponent != null)
        {
            GameObject.Destroy(_markerComponent.gameObject);
            _markerComponent = null;            
        }
    }
}
