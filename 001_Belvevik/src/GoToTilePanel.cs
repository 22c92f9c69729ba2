/*
 * Drives the world-map navigation panel. It shows the realm and tile under the current pan
 * position in three input fields, pans to typed coordinates or home, toggles the kingdom-moving
 * map mode, and shows who holds the big tower. Awake subscribes to pan changes, and Start finds
 * the WorldMapManager and wires the buttons; because pan events can arrive first,
 * DisplayCurrentCoords also finds the manager itself. The Go button is enabled when a field is
 * selected, and disabled after a jump or a coordinate refresh. Update polls the tower tile each
 * frame and requests kingdom info only when its holder changes.
 */
using System;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Object = System.Object;

public class GoToTilePanel : MonoBehaviour, IUIManaged
{
    [SerializeField] private UISprite _textDecor;
    
    [SerializeField] private UILabel _realmName;
    [SerializeField] private UIImageButton _goButton;
    [SerializeField] private UIImageButton _homeButton;
    [SerializeField] private RadioButton _moveHomeButton;
    [SerializeField] private UIInput _rTargetTile;
    [SerializeField] private UIInput _xTargetTile;
    [SerializeField] private UIInput _yTargetTile;
    [SerializeField] private UILabel _rTargetTileLabel;
    [SerializeField] private UILabel _xTargetTileLabel;
    [SerializeField] private UILabel _yTargetTileLabel;
    [SerializeField] private UILabel _kingTitleLabel;
    [SerializeField] private UILabel _kingInfoLabel;
    [SerializeField] private UIEventListener _gotoTowerEL;

    private WorldMapManager _worldManager = null;
    private PanZoom _mapTouchCapture = null;

    private Color changedColor = Utilities.CompleteGreenColor;

    public void SetRegionText(int regionId, bool isOurRegion)
    {
        // The localized format string receives the region id as its {0} argument.
        _realmName.text = string.Format(L10NUtils.Localize("worldmap_region_realm_name"), regionId);
    }
    
    private void Awake()
    {
        _mapTouchCapture = GameObject.FindWithTag("BackgroundTouch").GetComponent<PanZoom>();
        // Unsubscribing before subscribing keeps exactly one handler on the PanZoom.
        _mapTouchCapture.OnPanChanged -= DisplayCurrentCoords;
        _mapTouchCapture.OnPanChanged += DisplayCurrentCoords;

        // The lambda reads _worldManager at click time, by which point Start or
        // DisplayCurrentCoords has set it.
        _gotoTowerEL.onClick += (go) => {
            ClientSingleton.ShowMapPoint(_worldManager.GetTowerClick()._bigTowerTile.Point); 
        };
    }

    private void Start()
    {
        _worldManager = GameObject.FindGameObjectWithTag("MapManager").GetComponent<WorldMapManager>();
        
        _goButton.gameObject.GetComponent<UIEventListener>().onClick -= GoToPos;
        _goButton.gameObject.GetComponent<UIEventListener>().onClick += GoToPos;
        
        _homeButton.gameObject.GetComponent<UIEventListener>().onClick -= GoHome;
        _homeButton.gameObject.GetComponent<UIEventListener>().onClick += GoHome;

        _moveHomeButton.onStateChange -= EnterExitMovingKingdomMode;
        _moveHomeButton.onStateChange += EnterExitMovingKingdomMode;
        
        _rTargetTile.onSelect += RfieldSelected;
        _xTargetTile.onSelect += XfieldSelected;
        _yTargetTile.onSelect += YfieldSelected;
      
        // Fills the fields with the starting position rather than waiting for the first pan.
        DisplayCurrentCoords(_mapTouchCapture.GetPanPosition());
    }

    public void MoveRadioButtonActive(bool active)
    {
        _moveHomeButton.isChecked = active;
    }
    
    /// <summary>
    /// Reads only the button's checked state, not the state parameter.
    /// </summary>
    private void EnterExitMovingKingdomMode(bool state, RadioButton button)
    {
        if (_moveHomeButton.isChecked)
        {
            // True when HaveCommandersAwayFromKingdom returns false. Moving mode is entered only
            // in that case; otherwise the button is unchecked again and an alert is shown.
            bool hasAnyOutOfKingdomCommanders = !_worldManager.HaveCommandersAwayFromKingdom();
            if (hasAnyOutOfKingdomCommanders)
            {
                if (_worldManager.Mode != WorldMapManager.MapMode.MovingKingdom)
                {
                    _worldManager.Mode = WorldMapManager.MapMode.MovingKingdom;
                }
            }
            else
            {
                _moveHomeButton.isChecked = false;
                Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("move_kingdom_cannot_header"), L10NUtils.Localize("move_kingdom_cannot_body"));
            }
        }
        else
        {
            // The mode is assigned only when it differs, so a map already in Normal mode is left
            // untouched.
            if (_worldManager.Mode != WorldMapManager.MapMode.Normal)
            {
                _worldManager.Mode = WorldMapManager.MapMode.Normal;
            }
        }
    }
    
    private void RfieldSelected(string selection)
    {
        // Selecting any of the three fields enables Go. It is disabled again after a jump or a
        // coordinate refresh.
        _goButton.enabled = true;
    }
    
    private void XfieldSelected(string selection)
    {
        _goButton.enabled = true;
    }
    
    private void YfieldSelected(string selection)
    {
        _goButton.enabled = true;
    }
    
    private void GoToPos(GameObject button)
    {
        int r = 0;
        int x = 0;
        int y = 0;

        // Text that does not parse, such as an empty field or letters, becomes 0 for that
        // coordinate.
        bool success = int.TryParse(_rTargetTile.text, out r);
        if (!success)
        {
            r = 0;
        }

        success = int.TryParse(_xTargetTile.text, out x);
        if (!success)
        {
            x = 0;
        }

        success = int.TryParse(_yTargetTile.text, out y);
        if (!success)
        {
            y = 0;
        }
        
        // Example: fields "3", "", "12" pan to realm 3, tile (0, 12).
        _worldManager.PanToRealmTile(r, x, y);
        _goButton.enabled = false;
    }
    
    private void GoHome(GameObject button)
    {
        _worldManager.PanHome();
    }
    
    private void DisplayCurrentCoords(Vector2 pos)
    {
        float zoom = _mapTouchCapture.GetZoom();

        // Dividing by zoom turns the pan offset into unscaled map units before it is converted to
        // tiles.
        Vector2 offsetPos = (pos)/zoom;

        // X is divided by the negated tile width, so a negative pan x gives a positive tile X.
        // Convert.ToInt32 rounds to the nearest integer, with halves going to the even one; for
        // example, if TileWidth were 100, an offset x of -250 would give 2.5, which becomes 2.
        MapPoint mp = new MapPoint(
            Convert.ToInt32(offsetPos.x / -MapTouchCapture.TileWidth),
            Convert.ToInt32(offsetPos.y / MapTouchCapture.TileHeight)
        );

        // Pan events can arrive before Start has set the manager, so it is looked up here as well.
        if(_worldManager == null)
        {
            GameObject mapManager = GameObject.FindGameObjectWithTag("MapManager");
            _worldManager = mapManager.GetComponent<WorldMapManager>();
        }
        MapPoint realmMp = _worldManager.ConvertToRealmPoint(mp);

        _rTargetTile.selected = false;
        _xTargetTile.selected = false;
        _yTargetTile.selected = false;

        int r = _worldManager.ConvertRealmPointToIndex(realmMp);
        // A negative index leaves the realm field's previous text unchanged, while X and Y are
        // always rewritten.
        if(r >= 0)
        {
            _rTargetTile.text = r.ToString();
        }
        // Tile position local to the realm: the global tile minus the realm's origin. Example:
        // with realm size 50, global X 123 in realm X 2 gives 123 - 100 = 23.
        _xTargetTile.text = (mp.X - realmMp.X*_worldManager.GetRealmSize()).ToString();
        _yTargetTile.text = (mp.Y - realmMp.Y*_worldManager.GetRealmSize()).ToString();

        _goButton.enabled = false;
    }

    /// <summary>
    /// Last tower holder seen. A kingdom info request is sent only when the current holder differs
    /// from it.
    /// </summary>
    private string _oldKingUserId = string.Empty;
    void Update()
    {
        // Nothing is updated until the tower tile exists.
        if (_worldManager.GetTowerClick()._bigTowerTile == null)
        {
            return;
        }

        var userId = (_worldManager.GetTowerClick()._bigTowerTile as ConquerableTile).UserInfo.UserId;
        
        if (string.IsNullOrEmpty(userId))
        {
            // Storing the empty id makes any later holder count as a change.
            _oldKingUserId = userId;
            _kingTitleLabel.text = L10NUtils.Localize("king_title_no_king");
            _kingInfoLabel.text = L10NUtils.Localize("king_info_no_king");
            return;
        }
        
        if (_oldKingUserId != userId)
        {
            _oldKingUserId = userId;
            // The title is filled in asynchronously by the callback. The info label keeps its
            // previous text until a later frame with the same holder.
            _worldManager.RequestKingdomInfo(userId, (kingId, info) => { 
                _kingTitleLabel.text = string.Format(L10NUtils.Localize("king_title"), info.Name); 
            }, false);
        }
        else
        {
            // On each later frame with an unchanged holder, the info label is rewritten with the
            // occupation time in minutes.
            _kingInfoLabel.text = string.Format(L10NUtils.Localize("king_info"), L10NUtils.LocalizeTimeMinutes((_worldManager.GetTowerClick()._bigTowerTile as ConquerableTile).OccupyDuration));
        }
    }

    /// <summary>
    /// These IUIManaged members are empty; the panel is driven by its own Start and Update.
    /// </summary>
    public void InitUI(params Object[] args)
    {
    }
    
    public void ShowUI(OnAnimationCompleted callback)
    {
    }
    
    public void HideUI(OnAnimationCompleted callback)
    {
    }
}
