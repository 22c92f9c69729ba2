/*
 * Draws the watchtower's detection range on the world map. It uses a sprite and a vector circle
 * for the current radius, and another pair for the next upgrade's radius, both under one holder
 * placed at the kingdom's tile. UpdatePositionRadius moves the holder, redraws the current circle
 * and raises a static change event. UpdateUpgradeInfo resizes the next-radius sprite and rebuilds
 * its circle only when that radius changes. OverrideLocation pins the holder to a chosen tile
 * until ClearOverrideLocation asks the mediator to refresh, and Start creates that mediator when
 * none is set.
 */
using UnityEngine;
using Vectrosity;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Shared.UI;
using Belvevik.StateManager.API;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Kotr.View.WorldMap.UI.API;
using Belvevik.Kotr.Api;

public class WatchTowerManager : MediatedUi, IWatchTowerUI
{
    public delegate void WatchTowerRadiusChangeEvent( MapPoint kingdomLocation, float r1);
    /// <summary>
    /// Raised at the end of each UpdatePositionRadius call that gets a non-null location. Being
    /// static, subscribers hear every instance, and any instance's OnDestroy drops all of them.
    /// </summary>
    public static event WatchTowerRadiusChangeEvent OnWatchTowerChangeDelegate
    {
        add
        {
            OnWatchTowerChange += value;
        }
        remove 
        {
            OnWatchTowerChange -= value;
        }
    }

    private static WatchTowerRadiusChangeEvent OnWatchTowerChange;

    [SerializeField]
    private GameObject _watchTowerHolder;

    [SerializeField]
    private GameObject _watchTowerR1;

    [SerializeField]
    private GameObject _watchTowerNextRadius;

    [SerializeField]
    private Material _lineMaterial;
    [SerializeField]
    private Color _lineColor;

    [SerializeField]
    private Material _nextRadiuslineMaterial;
    [SerializeField]
    private Color _nextRadiusLineColor;

    /// <summary>
    /// Texture scale passed to SetTextureScale on both the current-radius and the next-radius
    /// circles.
    /// </summary>
    [SerializeField]
    private float _scaleTexture = 1.6f;
    private VectorLine _r1Circle;
    private VectorLine _nextRadiusCircle;

    private MapPoint _kingdomLocation;
    private float _r1;

    private int _currentLevel;

    private bool _showNextUpgradeCircle = false;
    private bool _overrideLocation = false;

    /// <summary>
    /// Next-upgrade radius that the current next-radius circle was built for. It starts at 0, but
    /// the null check on the circle forces the first build anyway.
    /// </summary>
    private float _cachedNewLeagues;

    #region IWatchTowerUI implementation

    public void UpgradeCompleted ()
    {

    }

    public void UpgradeStarted ()
    {

    }

    #endregion

    //override the map center
    public void OverrideLocation (int x, int y)
    {
        // While this flag is set, UpdatePositionRadius keeps _kingdomLocation and takes only the
        // new radius.
        _overrideLocation = true;

        _kingdomLocation = new MapPoint(x, y);
        // Redraws at once at the new tile with the radius already stored.
        UpdatePositionRadius(_kingdomLocation, _r1);
    }

    public void ClearOverrideLocation ()
    {
        _overrideLocation = false;

        // Only a mediator refresh can bring back the real location. Without a mediator, the holder
        // stays on the overridden tile until the next UpdatePositionRadius call, which now takes
        // the passed location.
        if (_mediator != null)
        {
            (_mediator as WatchTowerMediator).ManualRefresh();
        }
    }

    #region IWatchTowerUI implementation
    public void UpdateUpgradeInfo (int currentLevel, float currentLeagues, int levelNew, float leaguesNew, long inprogressTime, float progress, IUpgradeQuery cost, Belvevik.Kotr.Model.Resources currentRes, int goldCost)
    {
        _currentLevel = currentLevel;
        int uiLayer = LayerMask.NameToLayer("Map");

        // Leagues become map units at one thousandth of a tile width each. With a tile width of 10
        // and 500 leagues, d is 5 and the sprite gets scale 10, its diameter.
        float d = MapTouchCapture.TileWidth * leaguesNew * .001f;
        _watchTowerNextRadius.transform.localScale = new Vector3(d * 2, d * 2, 1);

        // The rebuild is skipped when the radius is unchanged. Otherwise the old line is destroyed
        // first, so its object is not left behind under the holder.
        if (_nextRadiusCircle == null || _cachedNewLeagues != leaguesNew)
        {
            _cachedNewLeagues = leaguesNew;

            if (_nextRadiusCircle != null)
            {
                VectorLine.Destroy(ref _nextRadiusCircle);
                _nextRadiusCircle = null;
            }
            // Draw a vector circle
            _nextRadiusCircle = new VectorLine("NextRadius", new Vector3[129], _nextRadiuslineMaterial, 6, LineType.Continuous);
            _nextRadiusCircle.vectorObject.transform.parent = _watchTowerHolder.transform;
            _nextRadiusCircle.vectorObject.transform.localPosition = Vector3.zero;
            _nextRadiusCircle.vectorObject.transform.localScale = Vector3.one;
            _nextRadiusCircle.joins = Joins.Weld;
            _nextRadiusCircle.layer = uiLayer;
            _nextRadiusCircle.SetColor(_nextRadiusLineColor);
            _nextRadiusCircle.MakeCircle(Vector3.zero, d);
            _nextRadiusCircle.SetTextureScale(_scaleTexture);
            _nextRadiusCircle.Draw3D();
        }
        // Reapplies the stored visibility so a freshly built circle matches the last
        // ShowNextUpgradeCircle call.
        ShowNextUpgradeCircle(_showNextUpgradeCircle);
    }


    public void ShowNextUpgradeCircle (bool show)
    {
        // Safe to call before any circle exists: the flag is stored and applied when
        // UpdateUpgradeInfo builds one.
        _showNextUpgradeCircle = show;
        _watchTowerNextRadius.SetActive(_showNextUpgradeCircle);

        if (_nextRadiusCircle != null)
        {
            _nextRadiusCircle.active = _showNextUpgradeCircle;
        }
    }

    public void AddCallbackForStartUpgrade (StartUpgrade callback)
    {
        
    }

    public void AddCallbackForSpeedupUpgrade (StartUpgrade callback)
    {
        
    }

    public void UpdatePositionRadius (MapPoint kingdomLocation, float r1)
    {

        // A null location leaves everything unchanged, including the radius, and raises no event.
        if (kingdomLocation == null)
        {
            return;
        }
        int uiLayer = LayerMask.NameToLayer("Map");

        if (!_overrideLocation)
        {
            _kingdomLocation = kingdomLocation;
        }

        _r1 = r1;

        // Tiles map to local units by TileWidth. Y is negated so higher row numbers sit lower, and
        // the holder's z is kept.
        _watchTowerHolder.transform.localPosition = new Vector3(_kingdomLocation.X * MapTouchCapture.TileWidth, -_kingdomLocation.Y * MapTouchCapture.TileWidth, _watchTowerHolder.transform.localPosition.z);

        float d = MapTouchCapture.TileWidth * _r1 * .001f;
        _watchTowerR1.transform.localScale = new Vector3(d * 2, d * 2, 1);

        // The line is created once and only reshaped on later calls.
        if (_r1Circle == null)
        {
            // Draw a vector circle
            _r1Circle = new VectorLine("Radius1", new Vector3[129], _lineMaterial, 3, LineType.Continuous);
            _r1Circle.vectorObject.transform.parent = _watchTowerHolder.transform;
            _r1Circle.vectorObject.transform.localPosition = Vector3.zero;
            _r1Circle.vectorObject.transform.localScale = Vector3.one;
            _r1Circle.joins = Joins.Weld;
            _r1Circle.layer = uiLayer;
            _r1Circle.SetColor(_lineColor);
        }
        _r1Circle.MakeCircle(Vector3.zero, d);
        _r1Circle.SetTextureScale(_scaleTexture);
        _r1Circle.Draw3D();

        _watchTowerHolder.SetActive(true);

        // Reports the stored location, which is the overridden one while an override is active.
        if (OnWatchTowerChange != null)
        {
            OnWatchTowerChange(KingdomLocation, R1);
        }
    }

    public MapPoint KingdomLocation
    {
        get
        {
            return _kingdomLocation;
        }
        set
        {
            // Setting this ignores the override flag and does not move the holder until the next
            // UpdatePositionRadius call.
            _kingdomLocation = value;
        }
    }

    public float R1
    {
        get
        {
            return _r1;
        }
        private set
        {
            _r1 = value;
        }
    }

    public int CurrentLevel
    {
        get
        {
            return _currentLevel;
        }
        private set
        {
            _currentLevel = value;
        }
    }

    #endregion
    void Start ()
    {
        // The circle exists here only if UpdatePositionRadius ran before Start.
        if (_r1Circle != null)
        {
            _r1Circle.SetTextureScale(_scaleTexture);
        }

        // Keeps any mediator set before Start; UpdateInterval is set only together with a new
        // mediator.
        if (_mediator == null)
        {
            _mediator = new WatchTowerMediator(this);
            UpdateInterval = 1f;
        }
    }

    public void ResetUI ()
    {

    }

    protected override void OnDestroy()
    {
        // Clears the static event for every subscriber, not just those tied to this instance.
        OnWatchTowerChange = null;
        if (_r1Circle != null)
        {
            VectorLine.Destroy(ref _r1Circle);
        }
        base.OnDestroy();
    }
}
