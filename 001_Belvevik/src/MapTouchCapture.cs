/*
 * Converts between map tiles, world positions and screen taps for a pannable, zoomable map built
 * on PanZoom. Tile x maps to negative world x and tile y to positive world y, each scaled by the
 * static tile size. SetupForGrid sets that size and the pan bounds. A short tap is turned into a
 * tile and sent through TileClickHandler. PanToTilePos and GetTileSpaceRect both account for
 * _zoom, in opposite directions.
 */
using UnityEngine;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Lumberjack;
using System;

public struct Point 
{
   public Point(int x, int y)
   {
       X = x;
       Y = y;
   }
   public int X; 
   public int Y;
}
public class MapTouchCapture : PanZoom 
{
    private const int ExtraTiles = 0;    
    
    public static int MaxCols = 1500;
    public static int MaxRows = 1500;
	
	/// <summary>
	/// Built once from the initial 1500 values; SetupForGrid does not rebuild it. Rect.Contains
	/// excludes the max edge, so tile 1500 is rejected.
	/// </summary>
	public static Rect viewableArea = new Rect(0, 0, MaxRows, MaxCols);
	
	public static float TileWidth = 128f; // the pixel width of a single tile on the grid, plus any margins
	public static float TileHeight = 128f; // the pixel height of a single tile on the grid, plus any margins
	
	public float _gridOffset = 0.775f;
	
	public WorldMapManager _mapManager;
	
	public event TileClickDelegate TileClickHandler;
	
	private float _boarderX = 400f;
	private float _boarderY = 800f;
	
	private float lastClickTime = -1f;
	
    public override void OnDestroy()
    {
        TileClickHandler = null;
        _mapManager = null;
        base.OnDestroy();
    }

	public void SetupForGrid(int gridWidthTiles, int gridHeightTiles, int gridAnchorX, int gridAnchorY, float tileWidthPX, float tileHeightPX)
	{
		MaxCols = gridWidthTiles;
		MaxRows = gridHeightTiles;
		
		TileWidth = tileWidthPX;
		TileHeight = tileHeightPX;

		// Example: 128 px tiles across 1500 columns give 128*1500*0.5 + 400 = 96400.
		_halfPanZoomGroupWidth = tileWidthPX * gridWidthTiles * 0.5f + _boarderX;
		_halfPanZoomGroupHeight = tileHeightPX * gridHeightTiles * 0.5f + _boarderY;

		// Example: anchor 10 on a 1500-wide grid with 128 px tiles gives 128*(-10-1500) = -193280.
		_PanZoomGroupAnchorX = tileWidthPX * (gridAnchorX * -1 - gridWidthTiles);
		_PanZoomGroupAnchorY = tileHeightPX  * gridAnchorY;
	}
	
	public delegate void TileClickDelegate(MapPoint point);
	
	public void PanToTilePos(MapPoint tilePos)
	{
		PanToTilePos(tilePos.X, tilePos.Y);
	}
	
	public void PanToTilePos(int tileX, int tileY)
	{
		ResetMomentum();
		Vector3 targetPosition = TileToWorld(tileX, tileY, -1);
		// Pan positions are in zoomed space, so the world x and y are multiplied by _zoom, which
		// SelectTile reverses.
		PanToPosition(new Vector3(targetPosition.x * _zoom, targetPosition.y * _zoom, targetPosition.z));
	}

    public static Vector2 TileToWorld(int tileX, int tileY)
	{
		// Example: tile (3,2) with 128 px tiles maps to (-384, 256).
		return new Vector2(-tileX * TileWidth, (tileY) * TileHeight);
	}

    public static Vector3 TileToWorld(int tileX, int tileY, float z)
	{
        return new Vector3(-tileX * TileWidth, (tileY) * TileHeight, z);
	}
	
    public static MapPoint WorldToTile(Vector2 worldPostion)
	{ 
        // Convert.ToInt32 rounds to the nearest value, with halves going to even, so world x -448
        // gives tile 3.5, which rounds to 4.
        return new MapPoint(System.Convert.ToInt32(-worldPostion.x / TileWidth ), System.Convert.ToInt32(worldPostion.y / TileHeight));
    }

    public static Vector3 WorldToTile(Vector3 worldPostion)
    {
        return new Vector3(Mathf.Round(-worldPostion.x / TileWidth ), Mathf.Round(worldPostion.y / TileHeight ), worldPostion.z);
    }
    
    protected override void OnPress(bool pressed)
    {
        base.OnPress(pressed);

        if (!pressed)
        {
            // No pinching when we stop touching
            if (Input.touchCount < 2)
            {
                // A tap needs fewer than two touches, a press shorter than _maxTapTime and more
                // than 0.3 s since the last selection. The -1 start value lets the first tap
                // through.
                if (_possibleTap && (Time.time - _tapDownTime) < _maxTapTime && (lastClickTime + 0.3f) < Time.time)
                {
                    SelectTile();
                    lastClickTime = Time.time;
                }
            }
        }
    }

	private void SelectTile()
	{
		Vector2 mousePos = Input.mousePosition;
		// The offset is center minus pointer, so a tap right of center gives negative x, matching
		// the negated world x.
		Vector2 mouseFromCenterScreen = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f) - mousePos;
		
		Belvevik.Lumberjack.Logger.LogUi(LogLevel.INFO, string.Format("mouseFromCenterScreen x:{0} mouseFromCenterScreen:y{1}", mouseFromCenterScreen.x, mouseFromCenterScreen.y));

		float widthScale = ActiveScale();
		float heightScale = widthScale;
		
		Vector2 screenOffsetFromPanZoomGroupCenter = new Vector2(mouseFromCenterScreen.x * widthScale, mouseFromCenterScreen.y * heightScale);
		
		// The scaled offset is added to the pan position, then the sum is divided by _zoom to get
		// unzoomed world coordinates for WorldToTile.
		Vector2 clickPos = (GetPanPosition() + screenOffsetFromPanZoomGroupCenter) / _zoom;
		
		MapPoint selectedPoint = WorldToTile(new Vector2(clickPos.x, clickPos.y));
		
		if (TileClickHandler != null && viewableArea.Contains(new Vector2(selectedPoint.X, selectedPoint.Y)))
		{
			TileClickHandler(selectedPoint);
		}
	}

	public Rect GetTileSpaceRect()
	{
		Vector2 pos = GetPanPosition();
		float widthScale = ActiveScale();
		float heightScale = widthScale;
		float halfWidth  = Belvevik.Shared.Utility.Utilities.GetNonRetinaScreenSize().x/(TileWidth*_zoom) * widthScale;
		float halfHeight = Belvevik.Shared.Utility.Utilities.GetNonRetinaScreenSize().y/(TileHeight*_zoom) * heightScale;
		float x = -pos.x/(TileWidth*_zoom);
		float y = pos.y/(TileHeight*_zoom);
		// The rect is centered on the pan position in tile units, with the full visible span from
		// screen size divided by zoomed tile size.
		return new Rect(x - halfWidth*0.5f, y-halfHeight*0.5f, halfWidth, halfHeight);
	}
}
