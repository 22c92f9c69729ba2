/*
 * Runs the settlement scene. Start registers scene objects with the UI state manager, loads
 * building atlases and wires each district's full-screen menu handlers. It then creates the
 * SettlementMediator and starts a keep-alive ping and a progress refresh every 0.33 s.
 * CheckUpgrades keeps one progress bar, plus optional scaffolding, in _upgradeProgress for each
 * pending upgrade. It then rebuilds the finished-upgrade visuals from scratch under a "Visuals
 * Holder" object, leaving out assets that other finished upgrades hide. UpdateProgress reads those
 * entries to refresh bar fill and remaining time, and district overlays fade with alpha tweens
 * while a full-screen menu is shown.
 */
using UnityEngine;
using System.Collections.Generic;

using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.View;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.Context;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

using StateManager = Belvevik.StateManager.API;

public class SettlementManager : Belvevik.Shared.UI.MediatedUi
{
    /// <summary>
    /// Z position of upgrade progress bars under OverlayIconsHolder; the AddUpgradeEffect object is
    /// placed at Z 0 instead.
    /// </summary>
    private readonly float ProgressBarZ = 400f;

    public GameObject _harvestBox;
    /// <summary>
    /// Created in Start; OnNotificationSeen removes IDs from it, and a reader before Start sees
    /// null.
    /// </summary>
    public List<string> UpgradeNotifications { get; protected set; }
    [UnityEngine.SerializeField]
    private ShieldedPanel _shieldedPanel;

    public GameObject _visualsHolder;
    public GameObject _scaffoldingHolder;

    /// <summary>
    /// Scaffolding holders made for pending upgrades. Each name contains "(upgradeName)", which is
    /// how a finishing upgrade finds and destroys its own.
    /// </summary>
    private List<GameObject> _scaffolds = new List<GameObject>();
    
    public UIPanel OverlayIconsHolder;

    public Shader _unlitTransparentShader;
    public Shader _grayscaleShader;

    public List<DistrictMediatedUi> _districts;

    public UIPanel _districtsHolder;

    /// <summary>
    /// Config icon positions become local positions as (IconPositionX - half width, half height -
    /// IconPositionY). Example: IconPositionX 2548 and IconPositionY 1036 give x = 2048 - 2548 =
    /// -500, negated to 500, and y = 1536 - 1036 = 500.
    /// </summary>
    public float halfSettlementWidth = 2048f;
    public float halfSettlementHeight = 1536f;

    /// <summary>
    /// Keyed by upgrade name. An entry exists only while that upgrade is pending, and it owns the
    /// progress bar object.
    /// </summary>
    private Dictionary<string, BuildingProgressGroup> _upgradeProgress;

    /// <summary>
    /// Set only by the Testing* methods, which pass them on to the mediator's
    /// HandleHighMediumRealSetting; at most one of them is true.
    /// </summary>
    private bool _mid;
    private bool _high;

    private Belvevik.Kotr.Services.Tutorial.TutorialManager _tutorialManager;
    private ErrorReporter _errorReporter;
    private StateManager.IUIStateManager _stateManager;

    public Belvevik.Shared.Utility.BelvevikPackedTexture.BelvevikAtlasGroup NewSettlementAtlases { get; protected set; }

    private bool _districtOpen = false;
    public bool IsDistrictOpen()
    {
        return _districtOpen;
    }

    private List<string> _errorMessages = new List<string>();
    /// <summary>
    /// Errors are kept for the scene's lifetime, and the reporter shows the whole list,
    /// newline-separated, each time one is added. A repeated error is listed again. This needs
    /// _errorReporter, which Start assigns.
    /// </summary>
    private void AddNewError(string errorToAdd)
    {
        _errorMessages.Add(errorToAdd);
        string errorText = string.Empty;
        foreach (string errorString in _errorMessages)
        {
            errorText += "\n" + errorString;
        }
        _errorReporter.ErrorText = errorText;
        _errorReporter.gameObject.SetActive(true);
    }

    protected override void Awoken()
    {
        base.Awoken();
        // Subscribed here rather than in Start() so that a failure in Start() cannot prevent it
        PanZoom panZoom = GameObject.FindWithTag("BackgroundTouch").GetComponent<PanZoom>();
        // Removing before adding keeps a repeated Awoken from registering the handler twice.
        panZoom.OnZoomComplete -= OnInitialZoomComplete;
        panZoom.OnZoomComplete += OnInitialZoomComplete;
    }

    private void OnEnable()
    {
        // _mediator is null until Start creates it, so the OnEnable that Unity runs before Start
        // does nothing.
        if (null != _mediator)
        {
            (_mediator as SettlementMediator).Active = true;
        }
    }

    private void OnDisable()
    {
        if (null != _mediator)
        {
            (_mediator as SettlementMediator).Active = false;
        }
    }

    /// <summary>
    /// Runs once: after enabling the mediator's notifications it unsubscribes itself, so later
    /// zooms do nothing here. It relies on Start having created _mediator first.
    /// </summary>
    private void OnInitialZoomComplete()
    {
        (_mediator as SettlementMediator).EnableNotifications();
        PanZoom panZoom = GameObject.FindWithTag("BackgroundTouch").GetComponent<PanZoom>();
        panZoom.OnZoomComplete -= OnInitialZoomComplete;
    }

    private void Start()
    {
        UpgradeNotifications = new List<string>();
        _stateManager = ClientSingleton.Instance.UIStateManager;
        PanZoom panZoom = GameObject.FindWithTag("BackgroundTouch").GetComponent<PanZoom>();

        // Other code reads these back by string key; OnBackgroundClick, for one, casts
        // "MapCommanderBar". If a named or tagged object is missing from the scene, Start throws
        // here.
        _stateManager.SceneComponents["Camera"] = GameObject.Find("CameraSettlement").camera;
        _stateManager.SceneComponents["CameraController"] = panZoom;
        _stateManager.SceneComponents["SettlementManager"] = this;
        _stateManager.SceneComponents["ObjectivesScreen"] = GameObject.Find("ChatScreen").GetComponent<ObjectivesAndChat>();
        _stateManager.SceneComponents["UIBackground"] = GameObject.FindGameObjectWithTag("UIBackground").GetComponent<UIBackgroundImageController>();
        _stateManager.SceneComponents["MapCommanderBar"] = GameObject.FindGameObjectWithTag("WorldCommanderRow").GetComponent<HudCommandersBar>();
        _stateManager.SceneComponents["ShieldedPanel"] = _shieldedPanel;

        // Removed before adding so the handler is registered once; OnDestroy unsubscribes it
        // again.
        Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnNotificationSeenDelegate -= OnNotificationSeen;
        Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnNotificationSeenDelegate += OnNotificationSeen;
        
        panZoom.RegisterOnClickBackgroundHandler(OnBackgroundClick);
        _errorReporter = GameObject.FindWithTag("ErrorReporter").GetComponent<ErrorReporter>();
        _errorReporter.enabled = true;
        // The reporter starts hidden; AddNewError shows it.
        _errorReporter.gameObject.SetActive(false);

        InitAtlases();

        // Initialize the dynamic upgrade code
        _upgradeProgress = new Dictionary<string, BuildingProgressGroup>();

        // Each district gets the same settlement bounds used by the icon-position formula, plus
        // the overlay panel that holds the progress bars.
        foreach (DistrictMediatedUi d in _districts)
        {
            // Full screen menus hide the radials and build flags while they are shown
            d._fullScreenMenuDisplayedHandler += HandleFullScreenOpen;
            d._fullScreenMenuDismissedHandler += HandleFullScreenClose;
            d.SetSettlementBounds(halfSettlementWidth, halfSettlementHeight);
            d.SetOverlayHolder(OverlayIconsHolder);
        }

        // Created only after the scene lookups and district wiring are done; OnEnable, OnDisable,
        // KeepAliveSessionTracker and the Testing methods cast it to SettlementMediator.
        _mediator = new SettlementMediator(this);
        // Settlement Pings
        InvokeRepeating( "KeepAliveSessionTracker", 0f, Belvevik.Kotr.View.Shared.Mediators.BaseSceneMediator.KEEP_ALIVE_SECONDS );
        // End Settlement Pings
        InvokeRepeating( "UpdateProgress", 0f, 0.33f );
        Utilities.RegisterBackgroundTouchClickHandler( HideAllRadials );

        // Handlers of the static settlement-start event run synchronously here, after the mediator
        // exists.
        Belvevik.Kotr.Events.Settlement.TriggerOnSettlementStarted();
        _tutorialManager = ClientSingleton.Instance.TutorialManager;
        _tutorialManager.RegisterTransformRoot(transform);

        ClientSingleton.Instance.SettlementHasBeenLoaded = true;
    }

    private void KeepAliveSessionTracker()
    {
        if ( null != _mediator )
        {
            ( _mediator as SettlementMediator ).KeepAliveSessionTracker();
        }
    }

    private void Update()
    {
        ClientSingleton.Instance.SigilManager.RenderSigils();
    }

    protected override void OnDestroy()
    {
        // The keep-alive ping is cancelled explicitly; an exception while cancelling is logged and
        // teardown goes on.
        try
        {
            if ( IsInvoking( "KeepAliveSessionTracker" ) )
            {
                CancelInvoke( "KeepAliveSessionTracker" );
            }
        }
        catch( System.Exception e )
        {
            Belvevik.Lumberjack.Logger.LogUi( Belvevik.Lumberjack.LogLevel.ERROR, string.Format( "Exception occurred from CancelInvoke KeepAliveSessionTracker (msg: {0})", e.Message ) );
        }
        base.OnDestroy();
        Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnNotificationSeenDelegate -= OnNotificationSeen;
        if (null != _tutorialManager)
        {
            _tutorialManager.UnregisterTransformRoot();
        }
    }

    private void OnNotificationSeen(List<string> uuidList)
    {
        foreach(string uuid in uuidList)
        {
            // IDs not in the list are ignored. List.Remove drops only the first match, so a
            // duplicated ID loses one copy per report.
            UpgradeNotifications.Remove(uuid);
        }
    }

    /// <summary>
    /// Fades every district except the one whose _DistrictId equals except: disable true fades to
    /// alpha 0, false back to 1. A UIPanel is added first to any district lacking one.
    /// </summary>
    public void EnableDisableRadials(string except, bool disable, float time = 0.25f)
    {
        foreach (DistrictMediatedUi ui in _districts)
        {
            if (ui._DistrictId != except)
            {
                UIPanel panel = ui.GetComponent<UIPanel>();
                if (!panel)
                {
                    panel = ui.gameObject.AddComponent<UIPanel>();
                }
                TweenAlpha tweener = TweenAlpha.Begin(ui.gameObject.gameObject, time, (disable) ? 0f : 1f);
                tweener.method = UITweener.Method.EaseInOut;
                tweener.steeperCurves = true;
            }
        }
    }

    /// <summary>
    /// Fades the whole districts holder at once, unlike EnableDisableRadials, which fades the
    /// districts one by one.
    /// </summary>
    public void DisableAllRadials(bool hideAll, float time = 0.25f)
    {
        TweenAlpha tweener = TweenAlpha.Begin(_districtsHolder.gameObject, time, (hideAll) ? 0f : 1f);
        tweener.method = UITweener.Method.EaseInOut;
        tweener.steeperCurves = true;
    }

    public void HideAllBuildFlags(bool hideAll, float time = 0.25f)
    {
        TweenAlpha tweener = TweenAlpha.Begin(OverlayIconsHolder.gameObject, time, (hideAll) ? 0f : 1f);
        tweener.method = UITweener.Method.EaseInOut;
        tweener.steeperCurves = true;
    }

    public void HideAllRadials()
    {
    }

    public void HideOtherDistrictRadials(string districtName)
    {
    }

    /// <summary>
    /// districtName must not be null. Only the first matching district opens, and with no match
    /// _districtOpen is left unchanged.
    /// </summary>
    public void ShowDistrictRadial(string districtName)
    {
        foreach (DistrictMediatedUi ui in _districts)
        {
            if (districtName.Equals(ui._DistrictId))
            {
                ui.SetMenuShown(true);
                _districtOpen = true;
                return;
            }
        }
    }

    private void InitAtlases()
    {
        ClientSingleton.Instance.SettlementBuildingsManager.LoadAtlases();

        NewSettlementAtlases = ClientSingleton.Instance.SettlementBuildingsManager.NewSettlementAtlases;
    }

    public void TestingResetToRealUpgrades()
    {
        _mid = false;
        _high = false;
        (_mediator as SettlementMediator).HandleHighMediumRealSetting(_high, _mid);
    }
    
    public void TestingSetMid()
    {
        _mid = true;
        _high = false;
        (_mediator as SettlementMediator).HandleHighMediumRealSetting(_high, _mid);
    }

    public void TestingSetHigh()
    {
        _mid = false;
        _high = true;
        (_mediator as SettlementMediator).HandleHighMediumRealSetting(_high, _mid);
    }


    /// <summary>
    /// Steps: drop all finished-upgrade visuals; per upgrade, update its progress circle and
    /// collect the assets of finished non-level upgrades; remove the assets hidden by those
    /// finished upgrades; instantiate what is left. Example: if finished upgrade A hides layer
    /// "roof" of finished upgrade B, B's roof asset is removed before any visual is created.
    /// </summary>
    public void CheckUpgrades(List<SettlementMediator.UpgradeHolder> upgrades)
    {
        ClientConfig config = UiModel.ClientConfig;
        RemoveAllUpgradeVisuals();

        Dictionary< string, List< AssetConfig > > assetsToShow = new Dictionary< string, List< AssetConfig > >();
        List<UpgradeConfig> finishedConfigs = new List<UpgradeConfig>();

        foreach (SettlementMediator.UpgradeHolder upgrade in upgrades)
        {
            AddAndUpdateOrRemoveUpgradeCircle(upgrade.isPending, upgrade.isResearch, upgrade.districtID, upgrade.upgradeID, ref assetsToShow);
            // A finished upgrade must be non-pending, not a level upgrade per
            // DistrictService.IsUpgradeLevel, and present in config. Any upgrade, pending or not,
            // that is missing from config and whose ID lacks "_lvl_" is reported through
            // AddNewError and the log.
            if (!upgrade.isPending && !DistrictService.IsUpgradeLevel(upgrade.districtID, upgrade.upgradeID)&& config.Upgrades.ContainsKey(upgrade.upgradeID))
            {
                UpgradeConfig upgradeConfig = config.Upgrades[upgrade.upgradeID];

                UpdateAssetListFromUpgrade(upgradeConfig, ref assetsToShow);
                finishedConfigs.Add(upgradeConfig);
            }
            else if(!config.Upgrades.ContainsKey(upgrade.upgradeID) && !upgrade.upgradeID.Contains("_lvl_"))
            {
                string error = string.Format("SettlementManager::CheckUpgrades Could not find asset for upgrade ID {0} (I ignore levels)", upgrade.upgradeID);
                AddNewError(error);
                Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, error);
            }
        }
        // Hiding runs only after every asset is collected, so the result does not depend on the
        // order upgrades arrive in.
        foreach (UpgradeConfig finishedConfig in finishedConfigs)
        {
            HideAssetsOfUpgrade(finishedConfig, assetsToShow);
        }
        foreach (List< AssetConfig > assetIter in assetsToShow.Values)
        {
            foreach (AssetConfig asset in assetIter)
            {
                AddUpgradeVisual(asset);
            }
        }
    }

    /// <summary>
    /// Adds the upgrade's assets under its name.
    /// </summary>
    private void UpdateAssetListFromUpgrade(UpgradeConfig upgrade, ref Dictionary< string, List< AssetConfig > > assetsToShow)
    {
        foreach (AssetConfig asset in upgrade.AssetsToShow)
        {
            // An upgrade with no AssetsToShow adds no key, and an upgrade listed twice adds its
            // assets twice.
            if (!assetsToShow.ContainsKey(upgrade.Name))
            {
                assetsToShow.Add(upgrade.Name, new List<AssetConfig>());
            }
            assetsToShow[upgrade.Name].Add(asset);
        }
    }

    /// <summary>
    /// Removes, by layer name, the assets that this upgrade hides from other upgrades. An
    /// AssetsToHide key that is missing from config.Upgrades throws a KeyNotFoundException.
    /// </summary>
    private void HideAssetsOfUpgrade(UpgradeConfig upgrade, Dictionary< string, List< AssetConfig > > assetsToShow)
    {
        ClientConfig config = UiModel.ClientConfig;

        // Each key names another upgrade's config and each value lists its layer names. The first
        // asset with a matching layer is removed from that upgrade's list. If that upgrade is not
        // finished, meaning it has no key in assetsToShow, nothing is removed, but the layer still
        // counts as found and nothing is logged.
        foreach (KeyValuePair < string, List< string > > assetHider in upgrade.AssetsToHide)
        {
            foreach (string assetToHide in assetHider.Value)
            {
                UpgradeConfig assetHiderConfig = config.Upgrades[assetHider.Key];
                bool found = false;
                foreach (AssetConfig assetConfig in assetHiderConfig.AssetsToShow)
                {
                    if (assetConfig.LayerName == assetToHide)
                    {
                        if (assetsToShow.ContainsKey(assetHiderConfig.Name))
                        {
                            assetsToShow[assetHiderConfig.Name].Remove(assetConfig);
                        }
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, string.Format("trying to hide {1}/{0} in hidelist of {2} but not found in list of items to show", assetToHide, assetHiderConfig.Name, upgrade.Name));
                }
            }
        }
    }

    private void UpdateProgress()
    {
        if (null != _upgradeProgress)
        {
            List<string> keysToPurge = new List<string> (_upgradeProgress.Keys);

            // Update active upgrades remaining time and progress
            foreach (string upgradeKey in keysToPurge)
            {
                DistrictProgress progress = _upgradeProgress[upgradeKey]._progress;
                // A null task leaves the bar unchanged; entries are removed only by
                // AddAndUpdateOrRemoveUpgradeCircle and PurgeInProgress.
                PendingTask task = DistrictService.GetActiveUpgrade(progress.DistrictId, upgradeKey);    // upgradeKey is really upgradeName
                if (null != task)
                {
                    // Update the progress bar
                    float progressValue = task.PercentComplete;
                    BuildingUpgradeBar bar = progress.Progress.GetComponent<BuildingUpgradeBar>();
                    // A RemainingTime of 0 shows the localized completion label instead of a time.
                    bar._timeLabel.text = ( task.RemainingTime == 0 ) ? L10NUtils.Localize( "building_upgrade_complete_label" ) : L10NUtils.LocalizeTime( task.RemainingTime );
                    progress.Progress.ProgressUpdate(progressValue);
                }
            }
        }
    }

    /// <summary>
    /// Destroys each tracked progress bar after detaching its delegates, destroys the scaffolds,
    /// then empties _upgradeProgress so the next CheckUpgrades recreates bars for upgrades still
    /// pending. With an empty _upgradeProgress, no scaffold is destroyed.
    /// </summary>
    public void PurgeInProgress()
    {
        foreach (var progressGroup in _upgradeProgress.Values)
        {
            ProgressBar targetDynamicProgress = progressGroup._progress.Progress;
            progressGroup._progress.RemoveDelegates();
            Destroy(targetDynamicProgress.gameObject);
            foreach (var scaffold in _scaffolds)
            {
                Destroy(scaffold);
            }
        }
        _upgradeProgress.Clear();
    }

    private class BuildingProgressGroup
    {
        public DistrictProgress _progress;
    }

    /// <summary>
    /// Four cases: tracked and finished removes the bar and that upgrade's scaffolds; tracked and
    /// pending does nothing; untracked and pending creates a bar and any scaffolding; untracked and
    /// finished does nothing. assetsToShow is not read or changed here.
    /// </summary>
    private void AddAndUpdateOrRemoveUpgradeCircle(bool isPending, bool isResearch, string districtName, string upgradeName, ref Dictionary< string, List< AssetConfig > > assetsToShow )
    {
        // A new bar starts empty; UpdateProgress fills it on its next tick.
        float progress = 0f;
        if (_upgradeProgress.ContainsKey(upgradeName))
        {
            if (!isPending)
            {
                var targetDynamicProgress = _upgradeProgress[upgradeName]._progress.Progress;
                _upgradeProgress[upgradeName]._progress.RemoveDelegates();
                _upgradeProgress.Remove(upgradeName);
                Destroy(targetDynamicProgress.gameObject);
                foreach (var scaffold in _scaffolds)
                {
                    // Scaffolds are matched by the "(name)" part of the holder name. Destroyed
                    // holders stay in _scaffolds and compare equal to null in Unity, hence the
                    // null check.
                    if (scaffold != null && scaffold.name.Contains("(" + upgradeName + ")"))
                    {
                        Destroy(scaffold);
                    }
                }
            }
        }
        else
        {
            if (isPending)
            {
                // Clones the "UpgradeProgress" prefab loaded through the asset bundle manager and
                // parents the copy to the overlay panel.
                ProgressBar dynamicProgressObject = (ProgressBar)Instantiate(ClientSingleton.Instance.AssetBundleManager.ResourcesLoad("UpgradeProgress", typeof(ProgressBar)));
                dynamicProgressObject.name = districtName + "_" + upgradeName;
                dynamicProgressObject.transform.parent = OverlayIconsHolder.gameObject.transform;
                dynamicProgressObject.CheckFilledSprite();
                BuildingUpgradeBar bar = dynamicProgressObject.GetComponent<BuildingUpgradeBar>();
                // Title key is built as TRINITY_<district>_<upgrade>.
                bar._titleLabel.text = L10NUtils.Localize("TRINITY_" + districtName + "_" + upgradeName);
                // A pending upgrade must have an active task here, since task is dereferenced
                // directly.
                PendingTask task = DistrictService.GetActiveUpgrade(districtName, upgradeName);
                bar._timeLabel.text = L10NUtils.LocalizeTime(task.RemainingTime);
                bar._icon.spriteName = isResearch ? "building_branch_icon_research" : "building_branch_icon_build";

                UpgradeConfig upgradeConfig = null;
                // Position comes from the config entry for
                // DistrictService.GetRootLevelId(upgradeName); a missing key throws
                // KeyNotFoundException before the assert runs.
                upgradeConfig = UiModel.ClientConfig.Upgrades[DistrictService.GetRootLevelId(upgradeName)];
                Utilities.Assert(null != upgradeConfig);

                float x = halfSettlementWidth - upgradeConfig.IconPositionX;
                float y = halfSettlementHeight - upgradeConfig.IconPositionY;

                dynamicProgressObject.transform.localScale = new Vector3(2f, 2f, 2f);
                dynamicProgressObject.transform.localPosition = new Vector3(-x, y, ProgressBarZ);
                dynamicProgressObject.ProgressUpdate(progress);

                BuildingProgressGroup newProgressGroup = new BuildingProgressGroup();
                newProgressGroup._progress = new DistrictProgress(districtName, dynamicProgressObject);

                // Holders are created lazily because RemoveAllUpgradeVisuals destroys
                // _visualsHolder and sets it to null on every CheckUpgrades call.
                if (_visualsHolder == null)
                {
                    _visualsHolder = new GameObject();
                    _visualsHolder.name = "Visuals Holder";
                    _visualsHolder.transform.parent = this.transform;
                    _visualsHolder.transform.localPosition = Vector3.zero;
                    _visualsHolder.transform.localScale = Vector3.one;
                }
                if (_scaffoldingHolder == null)
                {
                    _scaffoldingHolder = new GameObject();
                    _scaffoldingHolder.name = "Scaffold Visuals Holder";
                    _scaffoldingHolder.transform.parent = this.transform;
                    _scaffoldingHolder.transform.localPosition = Vector3.zero;
                    _scaffoldingHolder.transform.localScale = Vector3.one;
                }
                // Only upgrades with scaffold assets get a holder, and its "(upgradeName)" name is
                // what the removal branch above matches.
                if (upgradeConfig.ScaffoldAssets.Count > 0)
                {
                    GameObject visualsAssetsHolder = new GameObject();
                    visualsAssetsHolder.name = "Scaffolding" + "(" + upgradeName + ")";
                    visualsAssetsHolder.transform.parent = _scaffoldingHolder.transform;

                    // Hard coding for all buildings to upgrade. Probably should be data driven.
                    visualsAssetsHolder.transform.localPosition = new Vector3(0f, 0f, -21f);
                    visualsAssetsHolder.transform.localScale = Vector3.one;
                    foreach (var asset in upgradeConfig.ScaffoldAssets)
                    {
                        Belvevik.Kotr.Services.ClientSingleton.Instance.SettlementBuildingsManager.AddAssetToHolder(asset, visualsAssetsHolder, true, false);
                    }
                    _scaffolds.Add(visualsAssetsHolder);
                }

                // Add new progress
                _upgradeProgress.Add(upgradeName, newProgressGroup);
            }
        }
    }

    void RemoveAllUpgradeVisuals()
    {
        // Unity's Destroy takes effect at the end of the frame. Nulling the field makes
        // AddUpgradeVisual build a fresh holder straight away instead of reusing the dying one.
        Destroy(_visualsHolder);
        _visualsHolder = null;
    }

    private string GetDistrictAtlasName(string districtName)
    {
        return string.Format("{0}_{1}", KotrModel.Kingdom.RaceSpec.Id, districtName);
    }

    void AddUpgradeVisual(AssetConfig asset)
    {
        if (_visualsHolder == null)
        {
            _visualsHolder = new GameObject();
            _visualsHolder.name = "Visuals Holder";
            _visualsHolder.transform.parent = this.transform;
            _visualsHolder.transform.localPosition = Vector3.zero;
            _visualsHolder.transform.localScale = Vector3.one;
        }

        GameObject visualsHolder = null;

        // Transform.Find looks up a direct child by name, so all assets of one upgrade share one
        // child holder named after asset.UpgradeName.
        Transform foundVisualsHolder = _visualsHolder.transform.Find(asset.UpgradeName);
        if (null != foundVisualsHolder)
        {
            visualsHolder = foundVisualsHolder.gameObject;
        }

        if (visualsHolder == null)
        {
            visualsHolder = new GameObject();
            visualsHolder.name = asset.UpgradeName;
            visualsHolder.transform.parent = _visualsHolder.transform;

            // Hard coding for all buildings to upgrade. Probably should be data driven.
            visualsHolder.transform.localPosition = new Vector3(0f, 0f, -20f);
            visualsHolder.transform.localScale = Vector3.one;
        }
        Belvevik.Kotr.Services.ClientSingleton.Instance.SettlementBuildingsManager.AddAssetToHolder(asset, visualsHolder, true, false);
    }

    public void AddUpgradeEffect(string upgradeName)
    {
        // Upgrades whose name starts with the watchtower level prefix get no effect.
        if ( upgradeName.StartsWith( Utilities.WATCHTOWER_UPGRADE_LVL_PREFIX ) )
        {
            return;
        }

        // Uses the same icon-position formula as the progress bars, but the effect sits at Z 0
        // with scale 1.
        UpgradeConfig upgradeConfig = UiModel.ClientConfig.Upgrades[DistrictService.GetRootLevelId(upgradeName)];
        Utilities.Assert(null != upgradeConfig);
        float x = halfSettlementWidth - upgradeConfig.IconPositionX;
        float y = halfSettlementHeight - upgradeConfig.IconPositionY;

        var sacredGround = Instantiate(Belvevik.Kotr.Services.ClientSingleton.Instance.AssetBundleManager.ResourcesLoad("sacredGround")) as GameObject;
        sacredGround.transform.parent = OverlayIconsHolder.gameObject.transform;
        sacredGround.transform.localScale = new Vector3(1f, 1f, 1f);
        sacredGround.transform.localPosition = new Vector3(-x, y, 0f);
    }

    public void HandleFullScreenOpen()
    {
        // Opening fades the radials and build flags out over 0.5 s; closing fades them back in
        // over 0.25 s.
        DisableAllRadials(true, .5f);
        HideAllBuildFlags(true, .5f);
    }

    public void HandleFullScreenClose()
    {
        DisableAllRadials(false, .25f);
        HideAllBuildFlags(false, .25f); 
    }

    /// <summary>
    /// Returns the first district with a matching ID, or null when none matches.
    /// </summary>
    public DistrictMediatedUi GetDistrictUi(string id)
    {
        DistrictMediatedUi dui = null;
        foreach (DistrictMediatedUi district in _districts)
        {
            if (id == district._DistrictId)
            {
                dui = district;
                break;
            }
        }

        return dui;
    }

    /// <summary>
    /// True when any district reports DistrictActive; false for an empty list.
    /// </summary>
    public bool ProcessBGClick()
    {
        foreach (DistrictMediatedUi district in _districts)
        {
            if (district.DistrictActive)
            {
                return true;             
            }
        }
        return false;
    }
    
    private void OnBackgroundClick()
    {
        // Reads back the component that Start registered under "MapCommanderBar".
        HudCommandersBar hud = (HudCommandersBar) _stateManager.SceneComponents["MapCommanderBar"];
        hud.ClearSelectedCommander();
    }
}
