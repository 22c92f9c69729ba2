/*
 * Runs the watchtower upgrade panel. It shows the current level and raid-detection range, the next
 * level's values, and one of three upgrade states: running, maxed, or upgradable. Upgrade and
 * speed-up clicks are forwarded to callbacks set through the IWatchTowerUI methods. Awake builds
 * the speed-up button, a decorative circle and the resources widget, then wires the buttons.
 * InitUI creates the mediator that ShowUI asks for a refresh, and HideUI plays the hide tween and
 * removes it. UpdateUpgradeInfo sets up each state once on entry, guarded by flags and active
 * objects that ResetUI clears so the next update sets it up again.
 */
using UnityEngine;
using System;
using Vectrosity;
using Belvevik.Shared.UI;
using Belvevik.StateManager.API;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.View.WorldMap.UI.API;
using Belvevik.Kotr.Api;

public class WatchTowerScreen : MediatedUi, IUIManaged, IWatchTowerUI
{
    [SerializeField]
    private UILabel _watchTowerLabel;

    [SerializeField]
    private UILabel _raidDetectionLabel;

    [SerializeField]
    private UILabel _levelNewLabel;

    [SerializeField]
    private UILabel _raidDetectionNewLabel;

    [SerializeField]
    private UILabel _upgradeTimeLabel;

    [SerializeField]
    private UILabel _upgradeTimeRemainingLabel;

    [SerializeField]
    private SimpleProgressBar _timeRemainingProgress;

    [SerializeField]
    private UIImageButton _upgradeButton;

    [SerializeField]
    private UILabel _upgradeStatusLabel;

    [SerializeField]
    private UIImageButton _closeButton;

    [SerializeField]
    private TweenGroup _showHideGroup;

    [SerializeField]
    private GameObject _vectorCircleHolder;  

    [SerializeField]
    private GameObject _vectorCircle;        

    [SerializeField]
    private Material _lineMaterial;          

    [SerializeField]
    private Color _lineColor;                

    /// <summary>
    /// Created in Awake from a prefab and shown only while an upgrade is running.
    /// </summary>
    private PremiumButton _finishNowButton;

    /// <summary>
    /// Set through the AddCallback methods; a later call replaces the earlier callback rather than
    /// adding to it.
    /// </summary>
    private StartUpgrade _startCallback;
    private StartUpgrade _speedupCallback;

    private VectorLine _circleUI;

    private IUIStateManager _stateManager;

    private float _scaleTexture = 1.6f;

    private ResourcesWidget _resourcesWidget;

    /// <summary>
    /// Next level the new-level labels were last filled for; -1 means none, so the first update
    /// with a next level fills them.
    /// </summary>
    private int _updatedLevel = -1;

    /// <summary>
    /// True once the max-level layout has been applied since the last ResetUI.
    /// </summary>
    private bool _maxedOut = false;

    protected override void Awake()
    {
        _finishNowButton = Utilities.InstantiatePrefab("PremiumbuttonWidget", gameObject, true).GetComponent<PremiumButton>();
        _finishNowButton.transform.localPosition = new Vector3(-45, -81, -5);
        _finishNowButton.PremiumButtonType = PremiumButton.ButtonType.Speedup;

        base.Awake();

        CreateCircleForUI();
        CreateResourcesWidget();
        _stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;

        UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;

        if (_circleUI != null)
        {
            _circleUI.SetTextureScale(_scaleTexture);
        }

        // Uses GetComponent rather than UIEventListener.Get, so the listener must already be on
        // the button's object.
        _upgradeButton.GetComponent<UIEventListener>().onClick += UpgradeButtonPressed;
        _finishNowButton.OnClick += SpeedupButtonPressed;
    }

    #region IWatchTowerUI implementation
    public void AddCallbackForStartUpgrade (StartUpgrade callback)
    {
        _startCallback = callback;
    }

    public void AddCallbackForSpeedupUpgrade (StartUpgrade callback)
    {
        _speedupCallback = callback;
    }

    public void UpdatePositionRadius (MapPoint kingdomLocation, float r1)
    {

    }

    public void UpgradeCompleted ()
    {
        _finishNowButton.ResetButton();
        // ResetUI clears the state flags so the refresh that follows can lay the panel out again
        // for the new level.
        ResetUI();
        (_mediator as WatchTowerMediator).ManualRefresh();
    }

    public void UpdateUpgradeInfo (int currentLevel, float currentLeagues, int levelNew, float leaguesNew, long time, float progress, IUpgradeQuery query, Belvevik.Kotr.Model.Resources currentRes, int goldFinishCost)
    {
        _watchTowerLabel.text = string.Format(L10NUtils.Localize("watchtower_power"), currentLevel);
        _raidDetectionLabel.text = string.Format(L10NUtils.Localize("watchtower_raid_detection"), Mathf.RoundToInt(currentLeagues));

        // New-level labels show while an upgrade runs or a next level exists. At level 3 with
        // levelNew 4, they read level 4 and its range rounded to whole leagues. A levelNew of -1
        // means there is no next level.
        if (progress > 0f || (currentLevel != levelNew && levelNew != -1))
        {
            // Skipped when the labels already hold this level, so repeated updates do not refill
            // them.
            if (_updatedLevel != levelNew)
            {
                _levelNewLabel.text = string.Format(L10NUtils.Localize("watchtower_level"), levelNew);
                _raidDetectionNewLabel.gameObject.SetActive(true);
                _raidDetectionNewLabel.text = string.Format(L10NUtils.Localize("watchtower_raid_detection"), Mathf.RoundToInt(leaguesNew));
                _levelNewLabel.gameObject.SetActive(true);

                _updatedLevel = levelNew;
            }
        }
        else if (currentLevel == levelNew || levelNew == -1)
        {
            //unset new level
            if (_levelNewLabel.gameObject.activeSelf)
            {
                // No next level: the new-level labels are hidden.
                _levelNewLabel.gameObject.SetActive(false);
            }
            if (_raidDetectionNewLabel.gameObject.activeSelf)
            {
                _raidDetectionNewLabel.gameObject.SetActive(false);
            }
        }

        if (progress > 0f)
        {
            //inprogress
            if (!_finishNowButton.gameObject.activeSelf)
            {
                // Entering the running state. The block runs only while the speed-up button is
                // hidden, so it runs once until ResetUI or another state hides that button. The
                // upgrade button is disabled here, not hidden.
                _upgradeStatusLabel.gameObject.SetActive(true);
                _upgradeStatusLabel.text = L10NUtils.Localize("watchtower_upgrade_in_progress");
                _upgradeTimeLabel.gameObject.SetActive(false);

                _upgradeTimeRemainingLabel.gameObject.SetActive(true);
                _upgradeButton.enabled = false;
                _resourcesWidget.gameObject.SetActive(false);

                _finishNowButton.gameObject.SetActive(true);
                _timeRemainingProgress.gameObject.SetActive(true);
            }

            // Progress, time and the gold cost to finish change as the upgrade runs, so they are
            // refreshed on every call.
            _timeRemainingProgress.Progress = progress;
            _upgradeTimeRemainingLabel.text = string.Format(L10NUtils.Localize("watchtower_complete_time"), L10NUtils.LocalizeTime(time));

            _finishNowButton.PremiumValue = goldFinishCost;
        }
        else if (currentLevel == levelNew || levelNew == -1)
        {
            //maxed level
            if (!_maxedOut)
            {
                // Max level, applied once per ResetUI through _maxedOut, hides both buttons and
                // the cost widget.
                _upgradeStatusLabel.gameObject.SetActive(true);
                _upgradeStatusLabel.text = L10NUtils.Localize("watchtower_upgrade_full");
                _upgradeTimeLabel.gameObject.SetActive(false);
                _upgradeTimeRemainingLabel.gameObject.SetActive(false);
                _resourcesWidget.gameObject.SetActive(false);

                _finishNowButton.gameObject.SetActive(false);
                _upgradeButton.gameObject.SetActive(false);

                _maxedOut = true;
            }
        }
        else
        {
            //not upgrading
            if (!_upgradeButton.gameObject.activeSelf)
            {
                // Upgradable state, set up only while the upgrade button is hidden. The costs from
                // query are therefore read on entry and again only after ResetUI.
                _upgradeStatusLabel.gameObject.SetActive(true);
                _upgradeStatusLabel.text = L10NUtils.Localize("watchtower_upgrade_to");
                _resourcesWidget.gameObject.SetActive(true);
                _resourcesWidget.SetCosts(query, true);

                _finishNowButton.gameObject.SetActive(false);
                _upgradeButton.gameObject.SetActive(true);

                _upgradeTimeLabel.gameObject.SetActive(true);
            }

            // Affordability is rechecked on every update against currentRes. This also re-enables
            // the button after UpgradeButtonPressed disabled it, if resources allow.
            bool canAfford = _resourcesWidget.UpdateCanAfford(currentRes);

            _upgradeButton.enabled = canAfford;
            // Here time fills the upgrade-time label; in the running branch the same parameter
            // fills the completion-time label.
            _upgradeTimeLabel.text = L10NUtils.LocalizeTime(time);
        }
    }
    #endregion

    protected void OnCloseClick( GameObject go)
    {
        Close();
    }

    public void UpgradeStarted()
    {
        ResetUI();
        (_mediator as WatchTowerMediator).ManualRefresh();
    }

    public void Close ()
    {
        _stateManager.HideUI(gameObject);
    }

    private void UpgradeButtonPressed( GameObject button)
    {
        // The start callback runs only when the mediator allows building. The queue window opens
        // and the button is disabled either way.
        if ((_mediator as WatchTowerMediator).IsBuildingAllowed())
        {
            if (_startCallback != null)
            {
                _startCallback();
            }
        }

        // The IsShowing check keeps a second queue window from being created.
        if (!_stateManager.IsShowing("QueueWindow"))
        {
            GameObject g = _stateManager.InstantiateUI("QueueWindow");
            _stateManager.ShowUI(g);
        }

        _upgradeButton.enabled = false;
    }

    private void SpeedupButtonPressed( GameObject button)
    {
        if (_speedupCallback != null)
        {
            _speedupCallback();
        }
    }

    private void CreateResourcesWidget ()
    {
        _resourcesWidget = Utilities.InstantiatePrefab("ResourcesWidget", gameObject, true).GetComponent<ResourcesWidget>();
        _resourcesWidget.gameObject.transform.localPosition = new Vector3(-64, -33, -2);
        _resourcesWidget.SetTitle(L10NUtils.Localize("watchtower_cost"));
        _resourcesWidget.SetState(true);
    }

    private void CreateCircleForUI()
    {
        // Uses the Default layer, unlike the Map layer of the map circles.
        int uiLayer = LayerMask.NameToLayer("Default");

        // The holder's scale of 320 times the circle's radius of 0.5 gives a circle 320 units
        // across.
        float d = 320;
        _vectorCircleHolder.transform.localScale = new Vector3(d, d, 1);

        if (_circleUI == null)
        {
            // Draw a vector circle
            _circleUI = new VectorLine("UIRadius1", new Vector3[129], _lineMaterial, 10, LineType.Continuous);
            _circleUI.vectorObject.transform.parent = _vectorCircleHolder.transform;
            _circleUI.vectorObject.transform.localPosition = Vector3.zero;
            _circleUI.vectorObject.transform.localScale = Vector3.one;
            _circleUI.joins = Joins.Weld;
            _circleUI.layer = uiLayer;
            _circleUI.SetColor(_lineColor);
        }
        _circleUI.MakeCircle(Vector3.zero, .5f);
        _circleUI.SetTextureScale(_scaleTexture);
        _circleUI.Draw3D();

        _vectorCircleHolder.SetActive(true);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if(_circleUI!=null)
        {
            VectorLine.Destroy(ref _circleUI);
        }
    }

    #region IUIManaged implementation

    public void InitUI (params object[] args)
    {
        // ShowUI casts _mediator and calls it, so InitUI must have supplied one before the panel
        // is shown.
        ResetUI();

        if (_mediator == null)
        {
            _mediator = new WatchTowerMediator(this);
            UpdateInterval = 1f;
        }
    }

    /// <summary>
    /// Extra handlers are chained after the caller's callback on each show or hide.
    /// </summary>
    public TweenGroup.AllTweensCompleted SecondaryShowCallback { get; set; }

    public TweenGroup.AllTweensCompleted SecondaryHideCallback { get; set; }

    public void ResetUI ()
    {
        // Clearing both flags and hiding the state-dependent objects makes every guarded block in
        // UpdateUpgradeInfo run again on the next update.
        _updatedLevel = -1;
        _maxedOut = false;

        _levelNewLabel.gameObject.SetActive(false);
        _raidDetectionNewLabel.gameObject.SetActive(false);

        _upgradeTimeLabel.gameObject.SetActive(false);
        _upgradeTimeRemainingLabel.gameObject.SetActive(false);

        _timeRemainingProgress.gameObject.SetActive(false);
        _finishNowButton.gameObject.SetActive(false);
        _upgradeButton.gameObject.SetActive(false);
        _upgradeStatusLabel.gameObject.SetActive(false);
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        ResetUI();
        (_mediator as WatchTowerMediator).ManualRefresh();
        // Snaps to the TweenScale's start scale so the show tween always begins from there.
        gameObject.transform.localScale = GetComponent<TweenScale>().from;
        // The caller's callback is rebound to TweenGroup's delegate type by its target and method.
        // Assigning with = drops handlers from any earlier show or hide. CreateDelegate throws if
        // the signatures don't match, and a null callback throws when .Target is read.
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        if (SecondaryShowCallback != null)
        {
            _showHideGroup.onFinished += SecondaryShowCallback;
        }
        _showHideGroup.Play(true);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        // Same rebinding as ShowUI; RemoveMediator runs as soon as the tween starts, not when it
        // finishes.
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        if (SecondaryHideCallback != null)
        {
            _showHideGroup.onFinished += SecondaryHideCallback;
        }
        _showHideGroup.Play(false);
        RemoveMediator();
    }
    #endregion
}
