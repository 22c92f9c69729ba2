/*
 * Runs the equipment research screen: a troop tab bar, a troop stats column, an equipment grid and
 * an equipment info column, all created in Awoken and wired together here. The mediator is created
 * the first time the military screen switches to the equipment view. Most handlers read game state
 * through it by casting to EquipmentResearchPanelMediator. Choosing a tab or an equipment item
 * redraws the info column and recomputes the unit's stats with the selected equipment's bonuses.
 * The Notify and Update methods feed research progress and completion back in by re-running the
 * selection path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Kotr.Events;
using UnityEngine;
using Resources = Belvevik.Kotr.Model.Resources;

public class EquipmentResearchPanel : MediatedUi, IMediatedWidget
{
    #region Serialized fields

    [SerializeField]
    private PrefabInstantiator _troopTabHolder;
    
    [SerializeField]
    private PrefabInstantiator _troopInfoHolder;
    
    [SerializeField]
    private PrefabInstantiator _equipInfoHolder;
    
    [SerializeField]
    private PrefabInstantiator _equipGridHolder;

    #endregion

    private TroopInfoColumn _troopInfo;
    private EquipmentInfoColumn _equipInfo;
    private DigitScrollTabsWidget _troopTabWidget;
    private EquipmentSelectWidget _equipSelectWidget;
    private UnitSpec _selectedUnitSpec;
    private UIAtlas _equipmentAtlas;
    private AssetBundleManager _assetManager;
    /// <summary>
    /// Set together with _selectedUnitSpec in OnTabClick. OnEquipmentSelected reads the spec, so a
    /// tab must have been selected first.
    /// </summary>
    private int _selectedUnitId = 0;

    /// <summary>
    /// Filled with the unit Id to build each tab label's key.
    /// </summary>
    private static readonly string UNIT_LOC_KEY = "unit_TRINITY_UNIT_short_{0}";

    private void OnBundleChange(UnityEngine.Object obj)
    {
        _equipmentAtlas.replacement = (_assetManager.LoadAsset("ngui_atlases/equipment_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
    }

    protected override void Awoken()
    {
        base.Awoken();
        
        _assetManager = ClientSingleton.Instance.AssetBundleManager;        
        // This one atlas instance is handed to both the info column and the equipment grid below.
        _equipmentAtlas = (_assetManager.LoadAsset("ngui_atlases/equipment_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
        _assetManager.SubscribeToBundleChange("equipment_atlas");
        
        #region events

        // Removing before adding stops a second Awoken from doubling the handler. OnDestroy
        // removes it again, because the event is static and would otherwise still call a destroyed
        // panel.
        MilitaryScreenEvent.OnViewModeChangedDelegate -= OnScreenViewModeChanged;
        MilitaryScreenEvent.OnViewModeChangedDelegate += OnScreenViewModeChanged;

        #endregion

        _troopInfo = _troopInfoHolder.InstantiatePrefab<TroopInfoColumn>();
        _equipInfo = _equipInfoHolder.InstantiatePrefab<EquipmentInfoColumn>();
        _equipInfo.EquipmentAtlas = _equipmentAtlas;
        // Both buttons act on the equipment the grid has selected at the moment of the click.
        _equipInfo.RegisterPremiumButtonClick(OnSpeedupResearch);
        _equipInfo.RegisterResearchButtonClick(OnStartResearch);

        
        _troopTabWidget = _troopTabHolder.InstantiatePrefab<DigitScrollTabsWidget>();
        _troopTabWidget.StartEndPadding = 20f;
        _troopTabWidget.TabPadding = 5f;
        _troopTabWidget.TabHeight = 30f;
        // With min and max width equal, every tab is exactly 145 wide.
        _troopTabWidget.MinTabWidth = 145f;
        _troopTabWidget.MaxTabWidth = 145f;
        _troopTabWidget.onTabWidgetClick -= OnTabClick;
        _troopTabWidget.onTabWidgetClick += OnTabClick;
        _troopTabWidget.CenterTabs = true;
        _troopTabWidget.ClipToFitTab = false;
        _troopTabWidget.AutoScrollEnabled = true;
        
        _equipSelectWidget = _equipGridHolder.InstantiatePrefab<EquipmentSelectWidget>();
        _equipSelectWidget.SelectMode = EquipmentSelectWidget.Mode.RESEARCH;
        _equipSelectWidget.onEquipmentSelected -= OnEquipmentSelected;
        _equipSelectWidget.onEquipmentSelected += OnEquipmentSelected;
        _equipSelectWidget.EquipmentAtlas = _equipmentAtlas;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
                
        MilitaryScreenEvent.OnViewModeChangedDelegate -= OnScreenViewModeChanged;
    }

    /// <summary>
    /// Sends the Id of the grid's current selection when the click happens.
    /// </summary>
    private void OnSpeedupResearch(GameObject go)
    {
        (_mediator as EquipmentResearchPanelMediator).SpeedupResearch(_equipSelectWidget.SelectedEquipment.Id);
    }

    private void OnStartResearch(GameObject go)
    {
        (_mediator as EquipmentResearchPanelMediator).StartResearchingEquipment(_equipSelectWidget.SelectedEquipment.Id);
    }

    /// <summary>
    /// Only the EQUIPMENT view creates the mediator, and only once. Later switches to this view
    /// reuse it but still reselect the first unit.
    /// </summary>
    private void OnScreenViewModeChanged(MilitaryScreen.View viewMode)
    {
        if (viewMode == MilitaryScreen.View.EQUIPMENT)
        {
            if (_mediator == null)
            {
                _mediator = new EquipmentResearchPanelMediator(this);
                _mediator.RegisterEvents();

                UpdateInterval = 1f;
            }
            
            StartCoroutine(SelectUnitOne());
        }
    }

    /// <summary>
    /// Waits until the end of the frame, then selects the unit with id "1" and highlights tab 0.
    /// The id and the index are set separately, so they match only when the first tab is unit 1.
    /// </summary>
    private IEnumerator SelectUnitOne()
    {
        yield return new WaitForEndOfFrame();
        
        OnTabClick(null, "1");
        _troopTabWidget.SelectedIndex = 0;
    }

    #region IMediatedWidget Members

    /// <summary>
    /// Left empty because the mediator is created in OnScreenViewModeChanged instead.
    /// </summary>
    public void InitWidgetMediator()
    {}

    public void DestroyWidgetMediator()
    {
        RemoveMediator();
    }

    #endregion

    /// <summary>
    /// Does nothing until some equipment is selected. For each queue item whose ItemId matches the
    /// selection, the info column is redrawn with that item; because a non-null item is checked
    /// first, the column shows IN_PROGRESS.
    /// </summary>
    public void UpdatePendingEquipmentResearch(List<QueueItem> research)
    {
        if (_equipSelectWidget.SelectedEquipment == null)
        {
            return;
        }

        
        foreach (QueueItem item in research)
        {
            if (item.ItemId == _equipSelectWidget.SelectedEquipment.Id)
            {
                int freeSlots = (_mediator as EquipmentResearchPanelMediator).GetFreeSlotsCount();
                int collect = (_mediator as EquipmentResearchPanelMediator).GetCollectSlotsCount();
                Resources resources = (_mediator as EquipmentResearchPanelMediator).GetKingdomResources();
                _equipInfo.SetData(_equipSelectWidget.SelectedEquipment, resources, true, true, freeSlots, collect, item);
            }
        }
    }

    /// <summary>
    /// Ignored until the mediator exists. The unlocked and upgradeable flags come from the caller,
    /// but the queue item comes from the mediator, so an item still in the queue shows as in
    /// progress whatever the flags say. The researching flag is not read.
    /// </summary>
    private void OnEquipmentSelected(bool unlocked, bool researching, bool upgradeable, Equipment equipment)
    {
        if (_mediator == null)
        {
            return;
        }
        Resources resources = (_mediator as EquipmentResearchPanelMediator).GetKingdomResources();
        QueueItem item = (_mediator as EquipmentResearchPanelMediator).GetQueueItem(equipment.Id);
        int freeSlots = (_mediator as EquipmentResearchPanelMediator).GetFreeSlotsCount();
        int collect = (_mediator as EquipmentResearchPanelMediator).GetCollectSlotsCount();
        _equipInfo.SetData(equipment, resources, unlocked, upgradeable, freeSlots, collect, item);

        // Stats use the grid's SelectedEquipment, not the equipment argument. With nothing
        // selected, the unit's base battle stats are shown.
        UnitStats stats = (_equipSelectWidget.SelectedEquipment == null ? 
            _selectedUnitSpec.BattleStats : 
            UnitStats.CreateUnitStatsWithBonuses(_selectedUnitSpec.BattleStats, _equipSelectWidget.SelectedEquipment));
        _troopInfo.SetData(_selectedUnitId, stats, _selectedUnitSpec);
    }

    /// <summary>
    /// Needs the mediator, which OnScreenViewModeChanged creates before it starts SelectUnitOne.
    /// </summary>
    private void OnTabClick(GameObject go, string id)
    {
        // Reset the equipment button in the equipment column to the correct state.
        _equipInfo.ResetNetworkSpinnerState();
        
        // The tab id is parsed as the unit number, so "3" becomes 3; a non-numeric id makes
        // Int32.Parse throw FormatException.
        _selectedUnitId = Int32.Parse(id);
        _selectedUnitSpec = (_mediator as EquipmentResearchPanelMediator).GetUnitSpecFromId(_selectedUnitId);
        _equipSelectWidget.UnitId = _selectedUnitId;
        // After UnitId changes, scrolling back to the start shows the new unit's equipment from
        // the first item.
        _equipSelectWidget.ScrollToStart();
        UnitStats stats = (_equipSelectWidget.SelectedEquipment == null ? 
            _selectedUnitSpec.BattleStats : 
            UnitStats.CreateUnitStatsWithBonuses(_selectedUnitSpec.BattleStats, _equipSelectWidget.SelectedEquipment));
        _troopInfo.SetData(_selectedUnitId, stats, _selectedUnitSpec);
    }

    public void UpdateTroopSelector(List<UnitInfo> units)
    {
        // Only units the mediator reports as having equipment get a tab. For unit 7 the tab id is
        // "7" and the label key is "unit_TRINITY_UNIT_short_7".
        List<UnitInfo> unitsWithEquipment = (_mediator as EquipmentResearchPanelMediator).GetUnitsWithEquipment(units);
        DigitTabData[] tabs = new DigitTabData[unitsWithEquipment.Count];
        for (int i = 0; i < unitsWithEquipment.Count; i++)
        {
            // The array is written element by element, which relies on DigitTabData elements
            // being usable without construction.
            tabs[i].id = unitsWithEquipment[i].Id.ToString();
            tabs[i].label = (L10NUtils.Localize(String.Format(UNIT_LOC_KEY, unitsWithEquipment[i].Id)));
        }
        _troopTabWidget.Init(tabs, 890);
    }

    /// <summary>
    /// Redraws only when the finished item is the current selection. It passes unlocked true and
    /// upgradeable false, so unless the mediator still returns a queue item for it, the column ends
    /// in CAN_EQUIP.
    /// </summary>
    public void NotifyEquipmentComplete(int equipmentId)
    {       
        if (_equipSelectWidget.SelectedEquipment != null && _equipSelectWidget.SelectedEquipment.Id == equipmentId)
        {        
            OnEquipmentSelected(true, false, false, 
                (_mediator as EquipmentResearchPanelMediator).GetEquipmentFromId(equipmentId));
        }
    }

    /// <summary>
    /// Reloads the selected equipment through the mediator and redraws it, so a current selection
    /// is needed. The researching value true is passed but not read.
    /// </summary>
    public void NotifyEquipmentResponse()
    {
        OnEquipmentSelected(true, true, false, 
            (_mediator as EquipmentResearchPanelMediator).GetEquipmentFromId(_equipSelectWidget.SelectedEquipment.Id));
    }

    /// <summary>
    /// Redraws the selection the same way after a speed-up. The mode depends on whether the
    /// mediator still returns a queue item for it.
    /// </summary>
    public void NotifyEquipmentSpeedupResponse()
    {
        OnEquipmentSelected(true, false, false, 
            (_mediator as EquipmentResearchPanelMediator).GetEquipmentFromId(_equipSelectWidget.SelectedEquipment.Id));
    }
}
