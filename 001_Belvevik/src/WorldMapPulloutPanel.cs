/*
 * Controls a world-map pullout. It shows the realm index and in-realm x/y under the camera, lets
 * the player type a target and pan there or home, and runs the move-kingdom flow. PanZoom pan
 * events rewrite the coordinate fields, and selecting a field marks it changed and enables Go.
 * ShowWaitingHolder switches between a waiting view and the move-kingdom view and sets the map
 * mode to match. The map manager's location-allowed callback reveals the premium confirm button,
 * and confirming checks for commanders away before the move starts. Update refreshes the move
 * cooldown display every frame.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;
using System;
using Belvevik.Kotr.Model.WorldMap;

public class WorldMapPulloutPanel : MonoBehaviour, IUIManaged
{
    #region Unity Methods

    [SerializeField] private TweenGroup _tweenGroup;
    [SerializeField] private UIEventListener _eventListener;
    [SerializeField] private GameObject _contentHolder;

    [SerializeField] private UIEventListener _moveKingdomCancel;
    [SerializeField] private string _moveClickSoundName;
    [SerializeField] private UIInput _rTargetTile;
    [SerializeField] private UIInput _xTargetTile;
    [SerializeField] private UIInput _yTargetTile;
    [SerializeField] private UIImageButton _goButton;
    [SerializeField] private UIImageButton _homeButton;
    [SerializeField] private GameObject _waitingMoveHolder;
    [SerializeField] private GameObject _moveKingdomHolder;
    [SerializeField] private UIEventListener _showMoveKingdomListener;

    [SerializeField] private GameObject _cooldownHolder;
    [SerializeField] private GameObject _cooldownButtonHolder;
    [SerializeField] private UILabel _cooldownLabel;

    /// <summary>
    /// The getter reads the premium button's active state. The setter toggles it and resets its
    /// price each time, so the property needs the button created in Awake.
    /// </summary>
    public bool ConfirmActive
    {
        get { return _moveKingdomGold.gameObject.activeSelf; }
        set
        {
            _moveKingdomGold.gameObject.SetActive(value);
            SetMoveKingdomCost();
        }
    }

    private PremiumButton _moveKingdomGold;

    private AudioClip _moveClickSound;
    private Belvevik.StateManager.API.IUIStateManager _stateManager;
    private WorldMapManager _mapManager;
    private AudioManager _audioManager;
    /// <summary>
    /// Found by tag in Start, or lazily in DisplayCurrentCoords; used for coordinates, cooldown and
    /// panning. _mapManager comes from the state manager's scene components and handles mode and
    /// move confirmation.
    /// </summary>
    private WorldMapManager _worldManager;
    private PanZoom _mapTouchCapture;

    /// <summary>
    /// Applied to a field's label when it is selected; GoToPos resets it to white.
    /// </summary>
    private Color changedColor = Utilities.CompleteGreenColor;


    /// <summary>
    /// A positive cooldown shows the countdown holder and hides the button holder; zero or negative
    /// does the reverse. This does nothing until _worldManager has been found.
    /// </summary>
    private void ValidateCooldown()
    {
        if (_worldManager != null)
        {
            long moveCooldown = _worldManager.GetMoveSettlementCooldown();
            _cooldownHolder.SetActive (moveCooldown > 0L);
            _cooldownButtonHolder.SetActive (moveCooldown <= 0L);
            _cooldownLabel.text = L10NUtils.LocalizeTimeToTwoDegrees(moveCooldown);
        }
    }

    /// <summary>
    /// Awake method for the holder
    /// </summary>
    private void Awake()
    {
        //Setting up holders
        _moveKingdomGold = Utilities.InstantiatePrefab("PremiumbuttonWidget", _moveKingdomHolder, true).GetComponent<PremiumButton>();
        // Placed in _moveKingdomHolder's local space, since the button is instantiated under it.
        _moveKingdomGold.transform.localPosition = new Vector3(-190f, -251f, -5f);
        _moveKingdomGold.PremiumButtonType = PremiumButton.ButtonType.Premium;

        _moveClickSound = ClientSingleton.Instance.AssetBundleManager.LoadAsset(_moveClickSoundName, typeof(AudioClip)) as AudioClip;
        _stateManager = ClientSingleton.Instance.UIStateManager;
        _mapManager = (WorldMapManager)_stateManager.SceneComponents["WorldMapManager"];
        _audioManager = ClientSingleton.Instance.AudioManager;

        // Removing before adding leaves one subscription per handler if Awake runs again on the
        // same objects.
        _moveKingdomCancel.onClick -= OnCancel;
        _moveKingdomGold.OnClick -= OnConfirm;
        _eventListener.onClick -= OnClose;

        _moveKingdomCancel.onClick += OnCancel;
        _moveKingdomGold.OnClick += OnConfirm;
        _eventListener.onClick += OnClose;

        // The same price is applied again in SetMoveKingdomCost after each ResetButton.
        int MoveSettlementPrice = 2;
        _moveKingdomGold.PremiumValue = MoveSettlementPrice;

        UIEventListener.Get(_homeButton.gameObject).onClick += GoHome;

        //Finding additional elements
        _mapTouchCapture = GameObject.FindWithTag("BackgroundTouch").GetComponent<PanZoom>();
        _mapTouchCapture.OnPanChanged -= DisplayCurrentCoords;
        _mapTouchCapture.OnPanChanged += DisplayCurrentCoords;
        _showMoveKingdomListener.onClick += HandleShowMoveClicked;
    }

    /// <summary>
    /// Start method for the holder
    /// </summary>
    private void Start()
    {
        // Pan events are subscribed in Awake and can arrive before Start, which is why
        // DisplayCurrentCoords also looks the manager up if needed.
        _worldManager = GameObject.FindGameObjectWithTag("MapManager").GetComponent<WorldMapManager>();
        _goButton.gameObject.GetComponent<UIEventListener>().onClick -= GoToPos;
        _goButton.gameObject.GetComponent<UIEventListener>().onClick += GoToPos;

        _rTargetTile.onSelect += RfieldSelected;
        _xTargetTile.onSelect += XfieldSelected;
        _yTargetTile.onSelect += YfieldSelected;
        // Fills the fields from the current pan position before any panning happens.
        DisplayCurrentCoords(_mapTouchCapture.GetPanPosition());
    }



    /// <summary>
    /// Converts the pan offset to tile coordinates. The offset is divided by zoom, then by tile
    /// size, with x negated, and Convert.ToInt32 rounds to the nearest integer, halves to even. The
    /// x and y fields show the tile's offset inside its realm: with realm size 10, mapPoint.X 23
    /// and realmPoint.X 2, x shows 3.
    /// </summary>
    private void DisplayCurrentCoords(Vector2 pos)
    {
        float zoom = _mapTouchCapture.GetZoom();
        Vector2 loc = pos / zoom;
        MapPoint mapPoint = new MapPoint(Convert.ToInt32(loc.x / -MapTouchCapture.TileWidth), Convert.ToInt32(loc.y / MapTouchCapture.TileHeight));

        if (_worldManager == null)
        {
            _worldManager = GameObject.FindGameObjectWithTag("MapManager").GetComponent<WorldMapManager>();
        }
        MapPoint realmPoint = _worldManager.ConvertToRealmPoint(mapPoint);

        // The fields are deselected and Go is disabled at the end; only selecting a field enables
        // Go again.
        _rTargetTile.selected = false;
        _xTargetTile.selected = false;
        _yTargetTile.selected = false;

        int realmIndex = _worldManager.ConvertRealmPointToIndex(realmPoint);
        // A negative realm index leaves the realm field's previous text unchanged.
        if (realmIndex >= 0)
        {
            _rTargetTile.text = realmIndex.ToString();
        }
        _xTargetTile.text = (mapPoint.X - (realmPoint.X * _worldManager.GetRealmSize())).ToString();
        _yTargetTile.text = (mapPoint.Y - (realmPoint.Y * _worldManager.GetRealmSize())).ToString();
        _goButton.enabled = false;
    }


    /// <summary>
    /// Selecting any of the three fields enables Go and colours that field's label.
    /// </summary>
    private void RfieldSelected(string selection)
    {
        _goButton.enabled = true;
        _rTargetTile.label.color = changedColor;
    }

    private void XfieldSelected(string selection)
    {
        _goButton.enabled = true;
        _xTargetTile.label.color = changedColor;
    }

    private void YfieldSelected(string selection)
    {
        _goButton.enabled = true;
        _yTargetTile.label.color = changedColor;
    }

    /// <summary>
    /// Text that does not parse as an integer, including empty text, becomes 0. For example, "12a"
    /// in x pans to tile x 0.
    /// </summary>
    private void GoToPos(GameObject button)
    {
        int r = 0;
        int x = 0;
        int y = 0;

        bool result = int.TryParse(_rTargetTile.text, out r);
        if (!result)
        {
            r = 0;
        }

        result = int.TryParse(_xTargetTile.text, out x);
        if (!result)
        {
            x = 0;
        }

        result = int.TryParse(_yTargetTile.text, out y);
        if (!result)
        {
            y = 0;
        }
        
        _worldManager.PanToRealmTile(r, x, y);
        

        // After panning, Go is disabled and all labels return to white until a field is selected
        // again.
        _goButton.enabled = false;
        _rTargetTile.label.color = Color.white;
        _xTargetTile.label.color = Color.white;
        _yTargetTile.label.color = Color.white;
    }
    

    private void GoHome(GameObject button)
    {
        _worldManager.PanHome();
    }

    /// <summary>
    /// Resets the premium button, then reapplies the price.
    /// </summary>
    private void SetMoveKingdomCost()
    {
        _moveKingdomGold.ResetButton();
        int MoveSettlementPrice = 2;
        _moveKingdomGold.PremiumValue = MoveSettlementPrice;
    }
    

    /// <summary>
    /// Returns to the waiting view, which also sets the map mode back to Normal.
    /// </summary>
    private void OnCancel(GameObject button)
    {
            ShowWaitingHolder(true);
    }

    /// <summary>
    /// Restores the waiting view and Normal mode before asking the state manager to hide the panel.
    /// </summary>
    private void OnClose(GameObject go)
    {
        ShowWaitingHolder(true);
        _stateManager.HideUI(gameObject);
    }

    /// <summary>
    /// The move is only confirmed when no commanders are away; otherwise a localized alert is
    /// shown. Either way the panel returns to the waiting view.
    /// </summary>
    private void OnConfirm(GameObject button)
    {
        bool validation = !_worldManager.HaveCommandersAwayFromKingdom();
        if (validation)
        {
            _mapManager.OnConfirmMoveKingdom();
            PlaySound();
        }
        else
        {
            Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("move_kingdom_cannot_header"), L10NUtils.Localize("move_kingdom_cannot_body"));
        }
        ShowWaitingHolder(true);
    }

    public void PlaySound()
    {
        _audioManager.PlaySoundClip(_moveClickSound);
    }

    private void HandleShowMoveClicked(GameObject go)
    {
        ShowWaitingHolder(false);
    }

    /// <summary>
    /// Exactly one holder is active. The waiting view puts the map in Normal mode, and the move
    /// view puts it in MovingKingdom mode. The mode is only assigned when it differs.
    /// </summary>
    private void ShowWaitingHolder(bool showWaiting)
    {
        _waitingMoveHolder.SetActive(showWaiting);
        _moveKingdomHolder.SetActive(!showWaiting);
        if (showWaiting)
        {
            if(_mapManager.Mode != WorldMapManager.MapMode.Normal)
            {
                _mapManager.Mode = WorldMapManager.MapMode.Normal;
            }
        }
        else
        {
            // The confirm button stays hidden until the map manager reports an allowed location
            // through LocationPermitted.
            ConfirmActive = false;
            if(_mapManager.Mode != WorldMapManager.MapMode.MovingKingdom)
            {
                _mapManager.Mode = WorldMapManager.MapMode.MovingKingdom;
            }
        }
    }

    /// <summary>
    /// Refreshes the cooldown label and holders every frame.
    /// </summary>
    void Update()
    {
        ValidateCooldown();
    }

    #endregion

    #region IUIManaged implementation

    /// <summary>
    /// Inits the map pullout ui with args
    /// </summary>
    /// <param name="args">Arguments.</param>
    public void InitUI(params object[] args)
    {
        // Each InitUI adds one LocationPermitted subscription and each HideUI removes one, so the
        // two calls must stay paired.
        ConfirmActive = false;
        _mapManager.MapLocationAllowedCallback += LocationPermitted;
        ShowWaitingHolder(true);
    }


    /// <summary>
    /// Shows the confirm button and plays the click sound once the map manager allows a location.
    /// </summary>
    private void LocationPermitted()
    {
        ConfirmActive = true;
        PlaySound();
    }

    /// <summary>
    /// Shows the map pullout ui.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void ShowUI(OnAnimationCompleted callback)
    {
        // Rebinds the state manager's callback to the tween group's delegate type, as in HideUI,
        // then plays forward and refreshes the cooldown at once.
        _tweenGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _tweenGroup.Play(true);
        ValidateCooldown();

    }

    /// <summary>
    /// Hides the map pullout ui.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void HideUI(OnAnimationCompleted callback)
    {
        _tweenGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _tweenGroup.Play(false);
        // Hiding returns the map to Normal mode and stops listening for allowed locations.
        if (_mapManager.Mode != WorldMapManager.MapMode.Normal)
        {
            _mapManager.Mode = WorldMapManager.MapMode.Normal;
        }
        _mapManager.MapLocationAllowedCallback -= LocationPermitted;
    }

    #endregion
}
