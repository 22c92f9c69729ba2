/*
 * Shows the map position under the view as a realm index plus x and y inside that realm, both in
 * three input fields and in a minimized label. It also pans the map to coordinates typed into
 * those fields. Pan events from the background PanZoom refresh the display, which overwrites any
 * typing and disables Go. Selecting a field enables Go, and Go parses the fields and asks the
 * WorldMapManager to pan. Any UI shown through the state manager collapses the panel back to its
 * minimized form.
 */
using System;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Shared.Utility;
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client.Events;

public class CoordsPanel : MonoBehaviour, IUIManaged
{
    [SerializeField] private GameObject _minimizedHolder;
    [SerializeField] private GameObject _expandedHolder;
    [SerializeField] private UILabel _minimizedLabel;
    [SerializeField] private UIInput _rTargetTile;
    [SerializeField] private UIInput _xTargetTile;
    [SerializeField] private UIInput _yTargetTile;
    [SerializeField] private UIImageButton _goButton;
    [SerializeField] private UIEventListener _minimisedListener;

    private WorldMapManager _worldManager;
    private UnityEngine.Color changedColor = Utilities.CompleteGreenColor;
    private PanZoom _mapTouchCapture;

    void Awake()
    {
        _mapTouchCapture = GameObject.FindWithTag("BackgroundTouch").GetComponent<PanZoom>();
        // Removing the handler before adding it keeps it from being registered twice.
        _mapTouchCapture.OnPanChanged -= DisplayCurrentCoords;
        _mapTouchCapture.OnPanChanged += DisplayCurrentCoords;
    }

    void OnDestroy()
    {
        // The event is static, so without this it would keep calling into the destroyed panel.
        UIStateManagerEvents.OnUIShownDelegate -= UIChanged;
    }

    void Start()
    {
        _worldManager = GameObject.FindGameObjectWithTag("MapManager").GetComponent<WorldMapManager>();
        _goButton.gameObject.GetComponent<UIEventListener>().onClick -= GoToPos;
        _goButton.gameObject.GetComponent<UIEventListener>().onClick += GoToPos;
        _minimisedListener.onClick -= ExpandUI;
        _minimisedListener.onClick += ExpandUI;
        _rTargetTile.onSelect += RfieldSelected;
        _xTargetTile.onSelect += XfieldSelected;
        _yTargetTile.onSelect += YfieldSelected;
        DisplayCurrentCoords(_mapTouchCapture.GetPanPosition());
        UIStateManagerEvents.OnUIShownDelegate += UIChanged;
    }

    void DisplayCurrentCoords(Vector2 pos)
    {
        float zoom = _mapTouchCapture.GetZoom();
        // Dividing by zoom turns the pan offset into unzoomed units before conversion to tiles; x
        // is negated, and Convert.ToInt32 rounds to the nearest integer with halves going to even.
        Vector2 refiningPosition = pos / zoom;
        MapPoint currentPoint = new MapPoint(Convert.ToInt32(refiningPosition.x / -MapTouchCapture.TileWidth), Convert.ToInt32(refiningPosition.y / MapTouchCapture.TileHeight));
        // Pan events can arrive before Start has found the manager, so it is looked up here when
        // needed.
        if (_worldManager == null)
        {
            _worldManager = GameObject.FindGameObjectWithTag("MapManager").GetComponent<WorldMapManager>();
        }

        MapPoint realmPoint = _worldManager.ConvertToRealmPoint(currentPoint);
        _rTargetTile.selected = false;
        _xTargetTile.selected = false;
        _yTargetTile.selected = false;


        int realmIndex = _worldManager.ConvertRealmPointToIndex(realmPoint);
        // A negative realm index leaves the previous realm text in place.
        if (realmIndex >= 0)
            _rTargetTile.text = "" + realmIndex;
        // Local coordinates are the global tile minus the realm's origin; e.g. realm size 100 and
        // tile (250, 130) in realm point (2, 1) give local (50, 30).
        _xTargetTile.text = "" + (currentPoint.X - (realmPoint.X * _worldManager.GetRealmSize()));
        _yTargetTile.text = "" + (currentPoint.Y - (realmPoint.Y * _worldManager.GetRealmSize()));
        _goButton.enabled = false;

        // Built from the fields' displayed label text, so it matches what the expanded panel
        // shows.
        _minimizedLabel.text = string.Format("map_location_xy_label".Localize(), _rTargetTile.label.text, _xTargetTile.label.text, _yTargetTile.label.text);
    }

    void RfieldSelected(string selection)
    {
        _goButton.enabled = true;
        _rTargetTile.label.color = changedColor;
    }

    void XfieldSelected(string selection)
    {
        _goButton.enabled = true;
        _xTargetTile.label.color = changedColor;
    }

    void YfieldSelected(string selection)
    {
        _goButton.enabled = true;
        _yTargetTile.label.color = changedColor;
    }

    void GoToPos(GameObject button)
    {
        int realmIndex;
        int xVal;
        int yVal;

        // Any field that does not parse as an integer, such as a blank one, is treated as 0.
        bool worked = Int32.TryParse(_rTargetTile.text, out realmIndex);
        if (!worked)
        {
            realmIndex = 0;
        }
        worked = Int32.TryParse(_xTargetTile.text, out xVal);
        if (!worked)
        {
            xVal = 0;
        }
        worked = Int32.TryParse(_yTargetTile.text, out yVal);
        if (!worked)
        {
            yVal = 0;
        }
        _worldManager.PanToRealmTile(realmIndex, xVal, yVal);
        _goButton.enabled = false;

        // Clears the highlight set when a field was selected, marking the fields as matching the
        // map again.
        _rTargetTile.label.color = UnityEngine.Color.white;
        _xTargetTile.label.color = UnityEngine.Color.white;
        _yTargetTile.label.color = UnityEngine.Color.white;
    }

    void UIChanged(string resourceId)
    {
        _minimizedHolder.SetActive(true);
        _expandedHolder.SetActive(false);
    }

    void ExpandUI(GameObject go)
    {
        _minimizedHolder.SetActive(false);
        _expandedHolder.SetActive(true);
    }
    
    public void InitUI(params object[] args)
    {
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
    }

    public void HideUI(OnAnimationCompleted callback)
    {
    }
}
