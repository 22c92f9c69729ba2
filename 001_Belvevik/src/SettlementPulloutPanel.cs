/*
 * Drives a settlement pullout with a harvest tab and a repair tab. The harvest tab has
 * per-resource fill and hourly-rate labels and a collect-all button. The repair tab has damaged
 * district and wall icons, cost widgets, and repair or market buttons. InitUI creates a
 * SettlementPulloutPanelMediator, and button clicks and tab changes are forwarded to it.
 * UpdateProductionDetails and UpdateDistrictsAndWalls are the public entry points that redraw
 * labels and buttons from passed-in values. Show and hide play a tween group wired to the state
 * manager's completion callback, and hiding also removes the mediator.
 */
using System;
using Belvevik.Kotr;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View;
using Belvevik.Kotr.View.Chat;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.Client.Events;
using UnityEngine;

public class SettlementPulloutPanel : MediatedUi, Belvevik.StateManager.API.IUIManaged
{
    #region UI Elements

    [SerializeField] private TweenGroup _tweenGroup;
    [SerializeField] private UIEventListener _eventListener;
    
    [SerializeField] private RadioButton _harvestTab;
    [SerializeField] private RadioButton _repairTab;
    [SerializeField] private UILabel _titleText;

    //HarvestArea
    [SerializeField] private GameObject _harvestArea;
    [SerializeField] private UILabel _timberFillLabel;
    [SerializeField] private UILabel _timberPerHourLabel;
    [SerializeField] private UILabel _stoneFillLabel;
    [SerializeField] private UILabel _stonePerHourLabel;
    [SerializeField] private UILabel _oreFillLabel;
    [SerializeField] private UILabel _orePerHourLabel;
    [SerializeField] private UILabel _foodFillLabel;
    [SerializeField] private UILabel _foodPerHourLabel;
    [SerializeField] private UIImageButton _collectAllButton;
    
    //RepairArea
    [SerializeField] private GameObject _repairArea;
    [SerializeField] private UISprite _foodBuildingsIcon;
    [SerializeField] private GameObject _foodBuildingsFire;
    [SerializeField] private UISprite _oreBuildingsIcon;
    [SerializeField] private GameObject _oreBuildingsFire;
    [SerializeField] private UISprite _stoneBuildingsIcon;
    [SerializeField] private GameObject _stoneBuildingsFire;
    [SerializeField] private UISprite _timberBuildingsIcon;
    [SerializeField] private GameObject _timberBuildingsFire;
    [SerializeField] private UISprite _keepBuildingsIcon;
    [SerializeField] private GameObject _keepBuildingsFire;
    [SerializeField] private UIImageButton _repairBuildingsButton;
    [SerializeField] private UIImageButton _buildingMarketButton;

    [SerializeField] private UISprite _foodWallsIcon;
    [SerializeField] private GameObject _foodWallsFire;
    [SerializeField] private UISprite _oreWallsIcon;
    [SerializeField] private GameObject _oreWallsFire;
    [SerializeField] private UISprite _stoneWallsIcon;
    [SerializeField] private GameObject _stoneWallsFire;
    [SerializeField] private UISprite _timberWallsIcon;
    [SerializeField] private GameObject _timberWallsFire;
    [SerializeField] private UISprite _keepWallsIcon;
    [SerializeField] private GameObject _keepWallsFire;
    [SerializeField] private UIImageButton _repairWallsButton;
    [SerializeField] private UIImageButton _wallsMarketButton;

    #endregion

    private Belvevik.StateManager.API.IUIStateManager _stateManager;

    private ResourcesWidget _repairWallsCost;
    private ResourcesWidget _repairBuildingsCost;

    /// <summary>
    /// Set when a repair button is pressed and cleared only in InitUI. While set,
    /// UpdateDistrictsAndWalls keeps the matching repair button disabled.
    /// </summary>
    private bool _buildingsRepairing;
    private bool _wallsRepairing;

    #region Unity event functions
    protected override void Awoken()
    {
        base.Awoken();
        _stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;
        // Removing before adding leaves a single HideWindow subscription even if Awoken runs more
        // than once on the same listener.
        _eventListener.onClick -= HideWindow;
        _eventListener.onClick += HideWindow;
        // Both tabs share one handler, which reads each tab's isChecked rather than its arguments.
        _repairTab.onStateChange += StateChanged;
        _harvestTab.onStateChange += StateChanged;
        UIEventListener.Get(_collectAllButton.gameObject).onClick += CollectAll;
        UIEventListener.Get(_repairBuildingsButton.gameObject).onClick += RepairBuildings;
        UIEventListener.Get(_repairWallsButton.gameObject).onClick += RepairWalls;
        #region cost widget setup

        // repair districts cost display
        _repairBuildingsCost = Utilities.InstantiatePrefab("ResourcesWidget", _repairArea, true)
            .GetComponent<ResourcesWidget>();
        // Positions are in _repairArea's local space, since the widget is instantiated under it.
        _repairBuildingsCost.transform.localPosition = new Vector3(-255f, -180f, -1f);
        _repairBuildingsCost.SetTitle(string.Empty);
        // This starting cost is replaced by SetCosts on every UpdateDistrictsAndWalls call.
        _repairBuildingsCost.SetCosts(new ResourceBundle(1, 0, 0, 0, 0, 0), true);
        _repairBuildingsCost.SetState(true);

        // repair walls cost display
        _repairWallsCost = Utilities.InstantiatePrefab("ResourcesWidget", _repairArea, true).GetComponent<ResourcesWidget>();
        _repairWallsCost.transform.localPosition = new Vector3(-275f, -375f, -1f);
        _repairWallsCost.SetTitle(string.Empty);
        _repairWallsCost.SetCosts(new ResourceBundle(0, 0, 1, 1, 0, 0), true);
        _repairWallsCost.SetState(true);

        // Used for both buildings and walls
        _buildingMarketButton.GetComponent<UIEventListener>().onClick -= OnOpenMarketClick;
        // Both market buttons open the same market screen.
        _buildingMarketButton.GetComponent<UIEventListener>().onClick += OnOpenMarketClick;
        _wallsMarketButton.GetComponent<UIEventListener>().onClick -= OnOpenMarketClick;
        _wallsMarketButton.GetComponent<UIEventListener>().onClick += OnOpenMarketClick;
        #endregion

    }
    #endregion

    private void OnOpenMarketClick(GameObject go)
    {
        // The market screen is created with a one-element argument array and then shown through
        // the state manager.
        var marketScreen = _stateManager.InstantiateUI("MarketTradeScreen", new object[] {1});
        _stateManager.ShowUI(marketScreen);
    }

    private void HideWindow(GameObject go)
    {
        // Hiding goes through the state manager with this panel's GameObject instead of
        // deactivating it directly.
        _stateManager.HideUI(gameObject);
    }

    private void StateChanged(bool state, RadioButton button)
    {
        // Area visibility follows each tab's checked state, so the visible area matches the tabs
        // whichever button raised the event.
        _repairArea.SetActive(_repairTab.isChecked);
        _harvestArea.SetActive(_harvestTab.isChecked);

        // The title key is chosen by the harvest tab alone: checked gives "resources_production",
        // otherwise "settlement_damage".
        _titleText.text = L10NUtils.Localize(_harvestTab.isChecked ? "resources_production" : "settlement_damage");
        // Asks the mediator for an immediate refresh, so the newly shown area does not wait for
        // the next interval.
        _mediator.PeriodicUpdate();
    }

    /// <summary>
    /// The as-cast relies on InitUI having created a SettlementPulloutPanelMediator.
    /// </summary>
    private void CollectAll(GameObject go)
    {
        (_mediator as SettlementPulloutPanelMediator).CollectAll();
    }

    private void RepairBuildings(GameObject go)
    {
        (_mediator as SettlementPulloutPanelMediator).RepairBuildings();
        // The button is disabled immediately, and the flag keeps later UpdateDistrictsAndWalls
        // calls from re-enabling it until InitUI runs again.
        _repairBuildingsButton.isEnabled = false;
        _buildingsRepairing = true;
    }

    private void RepairWalls(GameObject go)
    {
        (_mediator as SettlementPulloutPanelMediator).RepairWalls();
        _repairWallsButton.isEnabled = false;
        _wallsRepairing = true;
    }

    /// <summary>
    /// Each damaged district or wall gets a full-white icon and a visible fire, and each undamaged
    /// one gets a half-opacity icon and no fire. Districts and walls then run the same cost and
    /// button logic separately.
    /// </summary>
    public void UpdateDistrictsAndWalls(bool foodDamaged, bool foodWallsDamaged, bool stoneDamaged, bool stoneWallsDamaged, bool timberDamaged, bool timberWallsDamaged, bool oreDamaged, bool oreWallsDamaged, bool keepDamaged, bool keepWallsDamaged, ResourceBundle districtsCost, ResourceBundle wallsCost, Belvevik.Kotr.Model.Resources resources)
    {
        _foodBuildingsIcon.color = foodDamaged ? Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _foodBuildingsFire.SetActive(foodDamaged);
        _stoneBuildingsIcon.color = stoneDamaged ? Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _stoneBuildingsFire.SetActive(stoneDamaged);
        _timberBuildingsIcon.color = timberDamaged ? Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _timberBuildingsFire.SetActive(timberDamaged);
        _oreBuildingsIcon.color = oreDamaged ? Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _oreBuildingsFire.SetActive(oreDamaged);
        _keepBuildingsIcon.color = keepDamaged ? Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _keepBuildingsFire.SetActive(keepDamaged);

        _repairBuildingsCost.SetCosts(districtsCost, false);
        // UpdateCanAfford compares the widget's current costs with the given resources, so
        // SetCosts must come first.
        bool canAfford = _repairBuildingsCost.UpdateCanAfford(resources);

        //Repair districts cost display and button display
        bool isDistrictDamaged = foodDamaged || stoneDamaged || timberDamaged || oreDamaged || keepDamaged;
        // The cost widget only shows when at least one district is damaged.
        _repairBuildingsCost.gameObject.SetActive(isDistrictDamaged);
        // Enabled only when affordable, damaged and not already repairing. For example, damaged
        // and affordable but already pressed stays disabled.
        _repairBuildingsButton.isEnabled = canAfford && isDistrictDamaged && !_buildingsRepairing;
        // Exactly one of the repair and market buttons is visible, chosen by affordability alone,
        // even when nothing is damaged.
        _repairBuildingsButton.gameObject.SetActive(canAfford);
        _buildingMarketButton.gameObject.SetActive(!canAfford);

        _foodWallsIcon.color = foodWallsDamaged ? Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _foodWallsFire.SetActive(foodWallsDamaged);
        _stoneWallsIcon.color = stoneWallsDamaged ? Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _stoneWallsFire.SetActive(stoneWallsDamaged);
        _timberWallsIcon.color = timberWallsDamaged ? Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _timberWallsFire.SetActive(timberWallsDamaged);
        _oreWallsIcon.color = oreWallsDamaged ? Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _oreWallsFire.SetActive(oreWallsDamaged);
        _keepWallsIcon.color = keepWallsDamaged ? Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _keepWallsFire.SetActive(keepWallsDamaged);

        //Repair walls cost display and button display
        _repairWallsCost.SetCosts(wallsCost, false);
        // canAfford is reused, now holding the walls result.
        canAfford = _repairWallsCost.UpdateCanAfford(resources);
        // Same rule as districts: the cost shows only if any wall is damaged.
        bool isWallDamaged = foodWallsDamaged || stoneWallsDamaged || timberWallsDamaged || oreWallsDamaged || keepWallsDamaged;
        _repairWallsCost.gameObject.SetActive(isWallDamaged);
        _repairWallsButton.isEnabled = canAfford && isWallDamaged && !_wallsRepairing;
        _wallsMarketButton.gameObject.SetActive(!_repairWallsButton.isEnabled);
        // As with districts, affordability picks which of the repair and market buttons is
        // visible.
        _repairWallsButton.gameObject.SetActive(canAfford);
        _wallsMarketButton.gameObject.SetActive(!canAfford);

    }

    /// <summary>
    /// For each resource, the fill and capacity fill the "production_cap" format as arguments 0 and
    /// 1, and the hourly rate fills "rate_per_hour". The rate label is red when that resource's
    /// production is reduced and grey otherwise.
    /// </summary>
    public void UpdateProductionDetails(int timberFill, int timberCapacity, int timberPerHour, bool timberReduced, int stoneFill, int stoneCapacity, int stonePerHour, bool stoneReduced, int oreFill, int oreCapacity, int orePerHour, bool oreReduced, int foodFill, int foodCapacity, int foodPerHour, bool foodReduced)
    {
        _timberFillLabel.text = string.Format(L10NUtils.Localize("production_cap"), timberFill, timberCapacity);
        _timberPerHourLabel.color = timberReduced ? Utilities.KOTR_Red_Color : Utilities.KOTR_Grey_Color;
        _timberPerHourLabel.text = string.Format(L10NUtils.Localize("rate_per_hour"), timberPerHour);

        _stoneFillLabel.text = string.Format(L10NUtils.Localize("production_cap"), stoneFill, stoneCapacity);
        _stonePerHourLabel.color = stoneReduced ? Utilities.KOTR_Red_Color : Utilities.KOTR_Grey_Color;
        _stonePerHourLabel.text = string.Format(L10NUtils.Localize("rate_per_hour"), stonePerHour);

        _oreFillLabel.text = string.Format(L10NUtils.Localize("production_cap"), oreFill, oreCapacity);
        _orePerHourLabel.color = oreReduced ? Utilities.KOTR_Red_Color : Utilities.KOTR_Grey_Color;
        _orePerHourLabel.text = string.Format(L10NUtils.Localize("rate_per_hour"), orePerHour);

        _foodFillLabel.text = string.Format(L10NUtils.Localize("production_cap"), foodFill, foodCapacity);
        _foodPerHourLabel.color = foodReduced ? Utilities.KOTR_Red_Color : Utilities.KOTR_Grey_Color;
        _foodPerHourLabel.text = string.Format(L10NUtils.Localize("rate_per_hour"), foodPerHour);
    }
    
    #region IUIManaged Implementation
    /// <summary>
    /// Resets the panel for a fresh showing: market buttons hidden, repair buttons shown, and
    /// repairing flags cleared.
    /// </summary>
    public void InitUI(params object[] args)
    {
        _buildingMarketButton.gameObject.SetActive(false);
        _wallsMarketButton.gameObject.SetActive(false);
        _repairBuildingsButton.gameObject.SetActive(true);
        _repairWallsButton.gameObject.SetActive(true);
        // A new mediator is created on every InitUI; HideUI removes it again.
        _mediator = new SettlementPulloutPanelMediator(this);
        // Sets the inherited update interval to 1.
        UpdateInterval = 1f;
        _buildingsRepairing = false;
        _wallsRepairing = false;
    }

    public void ShowUI(Belvevik.StateManager.API.OnAnimationCompleted callback)
    {
        // The callback's Target and Method are rebound to the tween group's delegate type, which
        // works only while the two delegate signatures match.
        _tweenGroup.onFinished = (TweenGroup.AllTweensCompleted) Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target,callback.Method);
        _tweenGroup.Play(true);
    }

    public void HideUI(Belvevik.StateManager.API.OnAnimationCompleted callback)
    {
        _tweenGroup.onFinished = (TweenGroup.AllTweensCompleted) Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target,callback.Method);
        _tweenGroup.Play(false);
        // The mediator is removed right after the hide tween starts, so InitUI must run before the
        // panel is used again.
        RemoveMediator();
    }
    #endregion
}
