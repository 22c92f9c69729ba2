/*
 * Shows one commander's army for editing and previews the effect of changes before they are sent.
 * Awoken creates the child widgets from prefab holders and wires their events. Screen-mode events
 * register the mediator and build up to six commander tabs. A tab click raises onCommanderSwitch,
 * and SwitchCommander then loads that commander. Troop and equipment edits are written into
 * _mutableArmyList, which holds copies of the stored troop slots, and every edit reruns
 * UpdateStats against baselines captured at the switch or after a squad update. CurrentPanelMode
 * decides whether the grid, the troop carousel or the equipment panel is visible.
 */
using System;
using System.Collections.Generic;
using Belvevik.RoboPuppy;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using UnityEngine;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Api;

public class CommanderArmyPanel : MediatedUi, IMediatedWidget
{
    /// <summary>
    /// Each holder is instantiated once in Awoken, and the created widget is kept in the matching
    /// private field below, so those fields are null until Awoken has run.
    /// </summary>
    [SerializeField]
    private PrefabInstantiator _commanderVisualsHolder;
    
    [SerializeField]
    private PrefabInstantiator _equipmentSelectHolder;

    [SerializeField]
    private PrefabInstantiator _commanderSelectHolder;

    [SerializeField]
    private PrefabInstantiator _commanderStatusHolder;

    [SerializeField]
    private PrefabInstantiator _modifySlotHolder;
    
    [SerializeField]
    private PrefabInstantiator _troopGridHolder;

    [SerializeField]
    private PrefabInstantiator _armyPointsHolder;

    [SerializeField]
    private PrefabInstantiator _armyStatsHolder;

    [SerializeField]
    private PrefabInstantiator _strongVsHolder;

    [SerializeField]
    private UIEventListener _backButton;

    private ArmyPoints _armyPointsWidget;
    private StatsInfo _armyStatsInfo;
    private StrongVsWidget _strongVsWidget;
    private CommanderVisuals _commanderVisuals;
    private EquipmentSelectPanel _equipmentSelectPanel;
    private ModifySlotWidget _modifySlotWidget;
    private TroopGrid _troopGrid;

    private DigitScrollTabsWidget _commanderTabWidget;
    private CommanderStatus _commanderStatusWidget;
    /// <summary>
    /// Built by SetupCommanderTabs, where index i is both the tab id string and the roster slot
    /// index; UpdateCommanderTab and DontSwitchCommander read it, so they depend on the tabs having
    /// been set up.
    /// </summary>
    private DigitTabData[] _commanderTabData;

    /// <summary>
    /// SetupCommanderTabs writes this field directly, bypassing the CurrentPanelMode setter, so
    /// that the widget refresh still runs when the mode is unchanged.
    /// </summary>
    private Mode _mode;
    private IUIStateManager _stateManager;

    /// <summary>
    /// Editable copies of the current commander's troop slots, indexed by slot number; edits land
    /// here and reach the server only through SubmitChanges.
    /// </summary>
    private List<IUnitSlot> _mutableArmyList = new List<IUnitSlot>();
    /// <summary>
    /// Baselines that UpdateArmyStats and UpdateStrongVs compare the edited army against;
    /// SwitchCommander and NotifySquadUpdateComplete replace them.
    /// </summary>
    private CommanderStats _originalCommanderStats = new CommanderStats();
    private StrongVsStats _originalStrongStats = new StrongVsStats();
    /// <summary>
    /// Stays -1 until the first SwitchCommander or NotifySquadUpdateComplete reads the stored army
    /// points.
    /// </summary>
    private int _oldArmyPoints = -1;
    /// <summary>
    /// Lets OnScreenModeChanged tell a return from an edit sub-mode apart from a fresh entry into
    /// army management.
    /// </summary>
    private CommandersScreen.ScreenMode _lastScreenMode = CommandersScreen.ScreenMode.ROSTER;

    /// <summary>
    /// Each value makes exactly one child widget visible in UpdatePanelMode.
    /// </summary>
    public enum Mode
    {
        TROOP_GRID = 0,
        TROOP_CAROUSEL = 1,
        EQUIPMENT = 2
    }
    /// <summary>
    /// OnTabClick invokes this delegate without a null check, so a listener must be assigned before
    /// any occupied tab is chosen, including the automatic selection in SetupCommanderTabs.
    /// </summary>
    public delegate void OnCommanderSwitch(int commanderId);
    public OnCommanderSwitch onCommanderSwitch;

    /// <summary>
    /// Formatted with a roster commander id, e.g. id 12 gives "commander_name_CMD_12", before
    /// localizing.
    /// </summary>
    private static readonly string CMDR_LOC_KEY = "commander_name_CMD_{0}";
    private static readonly string CMDR_ADD_LOC_KEY = "commander_states_label_ADD";

    /// <summary>
    /// True when either edit widget reports a change; the troop grid contributes nothing here.
    /// </summary>
    public bool HasArmyChanged
    {
        get { return _equipmentSelectPanel.HasArmyChanged || _modifySlotWidget.HasArmyChanged; }
    }
    /// <summary>
    /// Only the equipment panel's selection decides validity.
    /// </summary>
    public bool IsValidChange
    {
        get { return _equipmentSelectPanel.ValidSelection; }
    }
    public int CurrentCommanderId { get; protected set; } = 0;
    /// <summary>
    /// Looked up through the mediator on every read, so it always follows CurrentCommanderId; the
    /// cancel path checks it for null.
    /// </summary>
    private CommanderData CurrentCommanderData
    {
        get
        {
            return (_mediator as CommanderArmyPanelMediator).GetCommanderData(CurrentCommanderId);
        }
    }
    private Mode CurrentPanelMode
    {
        get
        {
            return _mode;
        }
        // Assigning the current mode again does nothing, so the edit widgets are not reset.
        set
        {
            if (_mode != value)
            {
                _mode = value;
                UpdatePanelMode();
            }
        }
    }

    /// <summary>
    /// Besides toggling visibility, this clears the carousel's changed flag and resets the
    /// equipment panel, so edit state from the previous mode does not carry over.
    /// </summary>
    private void UpdatePanelMode()
    {
        _equipmentSelectPanel.gameObject.SetActive(CurrentPanelMode == Mode.EQUIPMENT);
        _modifySlotWidget.gameObject.SetActive(CurrentPanelMode == Mode.TROOP_CAROUSEL);
        _troopGrid.gameObject.SetActive(CurrentPanelMode == Mode.TROOP_GRID);

        _modifySlotWidget.SlotHasChanged = false;
        _equipmentSelectPanel.Reset();
    }

    protected override void Awoken()
    {
        base.Awoken();

        _stateManager = ClientSingleton.Instance.UIStateManager;
        CommandersScreenEvent.OnScreenModeChangedDelegate -= OnScreenModeChanged; // unsubscribe first to prevent duplicate subscription
        CommandersScreenEvent.OnScreenModeChangedDelegate += OnScreenModeChanged;

        _backButton.onClick -= OnBackButtonClick;
        _backButton.onClick += OnBackButtonClick;

        // The visuals widget is fixed in its picked state for this panel.
        _commanderVisuals = _commanderVisualsHolder.InstantiatePrefab<CommanderVisuals>();
        _commanderVisuals.SetVisualsState(CommanderVisuals.CommanderVisualsState.CVS_PICKED);
        
        _equipmentSelectPanel = _equipmentSelectHolder.InstantiatePrefab<EquipmentSelectPanel>();
        _equipmentSelectPanel.onValueChanged -= HandleModifySlotWidgetValueChanged; // unsubscribe first to prevent duplicate subscription
        _equipmentSelectPanel.onValueChanged += HandleModifySlotWidgetValueChanged;
        _equipmentSelectPanel.onSubmit -= HandleModifySlotWidgetDismissedCallBack;
        _equipmentSelectPanel.onSubmit += HandleModifySlotWidgetDismissedCallBack;

        // Tab layout values are set before SetupCommanderTabs calls Init on this widget.
        _commanderTabWidget = _commanderSelectHolder.InstantiatePrefab<DigitScrollTabsWidget>();
        _commanderTabWidget.TabResourceId = CommanderTabWidget.RES_ID;
        _commanderTabWidget.StartEndPadding = 85f;
        _commanderTabWidget.TabPadding = 5f;
        _commanderTabWidget.TabHeight = 40f;
        _commanderTabWidget.MinTabWidth = 100f;
        _commanderTabWidget.MaxTabWidth = 200f;
        _commanderTabWidget.onTabWidgetClick -= OnTabClick; // unsubscribe first to prevent duplicate subscription
        _commanderTabWidget.onTabWidgetClick += OnTabClick;
        _commanderTabWidget.CenterTabs = false;

        _commanderStatusWidget = _commanderStatusHolder.InstantiatePrefab<CommanderStatus>();
        _commanderStatusWidget.GetRecallButtonListener().onClick -= OnRecallClick;
        _commanderStatusWidget.GetRecallButtonListener().onClick += OnRecallClick;
        _commanderStatusWidget.GetHealButtonListener().onClick -= OnHealClick;
        _commanderStatusWidget.GetHealButtonListener().onClick += OnHealClick;
        _commanderStatusWidget.GetOnPremiumButton().OnClick -= OnHealSpeedupClick;
        _commanderStatusWidget.GetOnPremiumButton().OnClick += OnHealSpeedupClick;
        _commanderStatusWidget.GetOnSilverPremiumButton().OnClick -= OnHealSilverSpeedupClick;
        _commanderStatusWidget.GetOnSilverPremiumButton().OnClick += OnHealSilverSpeedupClick;
        _commanderStatusWidget.onRefreshNeeded -= OnRefreshStatus;
        _commanderStatusWidget.onRefreshNeeded += OnRefreshStatus;

        // Both edit widgets report through the same two handlers, so value changes and dismissals
        // are handled alike whichever widget raised them.
        _modifySlotWidget = _modifySlotHolder.InstantiatePrefab<ModifySlotWidget>();
        _modifySlotWidget.OnValueChangedCallback += HandleModifySlotWidgetValueChanged;
        _modifySlotWidget.OnDismissedCallback += HandleModifySlotWidgetDismissedCallBack;

        // A troop click opens the carousel through TroopSelected, and an equipment click opens the
        // equipment panel.
        _troopGrid = _troopGridHolder.InstantiatePrefab<TroopGrid>();
        _troopGrid.SubscribeTroopSelected(TroopSelected);
        _troopGrid.SubscribeEquipmentSelected(OnEquipmentButtonClick);

        _armyPointsWidget = _armyPointsHolder.InstantiatePrefab<ArmyPoints>();
        _armyPointsWidget.DisableButton();

        _strongVsWidget = _strongVsHolder.InstantiatePrefab<StrongVsWidget>();

        _armyStatsInfo = _armyStatsHolder.InstantiatePrefab<StatsInfo>();
        _armyStatsInfo.ShowSize = false;
    }

    /// <summary>
    /// A cancelled edit is discarded by copying the stored slot back over the
    /// editable one.
    /// </summary>
    private void HandleModifySlotWidgetDismissedCallBack(ModifySlotWidget.Action action, int slotIdx, int unitId, int unitCount, List<int> equipment)
    {
        if (action != ModifySlotWidget.Action.CANCELLED)
        {
            SubmitChanges();
        }
        else
        {
            if (CurrentCommanderData != null)
            {
                // Only the dismissed slot is restored from the stored army; the other slots keep
                // their unsaved edits, and stats are recomputed before returning to the grid.
                _mutableArmyList[slotIdx] = new MutableUnitSlot(CurrentCommanderData.Commander.Army.TroopSlots[slotIdx]);
                UpdateStats();
                CurrentPanelMode = Mode.TROOP_GRID;
            }
        }
    }

    /// <summary>
    /// The casts hold because ClearMutableArmy fills the list with MutableUnitSlot objects only;
    /// each change immediately refreshes points, stats and strong-vs.
    /// </summary>
    private void HandleModifySlotWidgetValueChanged(int slotIdx, int unitId, int unitCount, List<int> equipment)
    {
        (_mutableArmyList[slotIdx] as MutableUnitSlot).UnitId = unitId;
        (_mutableArmyList[slotIdx] as MutableUnitSlot).Count = unitCount;
        (_mutableArmyList[slotIdx] as MutableUnitSlot).Equipment = equipment;
        UpdateStats();
    }

    private void TroopSelected(int troopID, int slot)
    {
        if (_mediator != null)
        {
            CurrentPanelMode = Mode.TROOP_CAROUSEL;
            CommanderData currentCommanderData = CurrentCommanderData;
            // The carousel starts from the stored slot values, not the mutable copy, and gets the
            // points left at this level, e.g. 100 level points with 60 used gives 40.
            _modifySlotWidget.Setup(((CommanderArmyPanelMediator)_mediator).GetReservesList(), slot, troopID,
                currentCommanderData.Commander.Army.TroopSlots[slot].Count, currentCommanderData.Commander.Army.TroopSlots[slot].Equipment, currentCommanderData.Level.Id, currentCommanderData.Level.ArmyPoints - currentCommanderData.CommanderStats.ArmyPointsUsed);
            CommandersScreenEvent.TriggerSetScreenMode(CommandersScreen.ScreenMode.ARMY_MANAGEMENT_EDIT_TROOPS);
        }
    }

    private void OnEquipmentButtonClick(int troopID, int slot)
    {
        CommanderArmyPanelMediator kotrMediator = _mediator as CommanderArmyPanelMediator;
        // A troopID of zero or less means the slot has no unit, so there is no equipment to edit.
        if (troopID <= 0 || kotrMediator == null || _equipmentSelectPanel == null)
        {
            return;
        }
        EquipmentSelectData data = new EquipmentSelectData();
        data.unitSpec = kotrMediator.GetUnitSpec(troopID);
        // Reads the mutable slot, so the equipment panel sees any unsaved troop count.
        data.unitSlot = _mutableArmyList[slot];
        data.slotIndex = slot;
        data.unitCount = _mutableArmyList[slot].Count;
        _equipmentSelectPanel.SetData(data);
        CurrentPanelMode = Mode.EQUIPMENT;
        CommandersScreenEvent.TriggerSetScreenMode(CommandersScreen.ScreenMode.ARMY_MANAGEMENT_EDIT_EQUIP);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // _troopGrid is null if Awoken never ran, so the unsubscribe is guarded.
        if (_troopGrid != null)
        {
            _troopGrid.UnSubscribeTroopSelected(TroopSelected);
        }

        CommandersScreenEvent.OnScreenModeChangedDelegate -= OnScreenModeChanged;
    }

    private void OnHealClick(GameObject go)
    {
        (_mediator as CommanderArmyPanelMediator).HealCommander(CurrentCommanderId);
    }

    private void OnHealSilverSpeedupClick(GameObject go)
    {
        // The spinner stays on until NotifyHealResponseReceived resets the status widget's
        // buttons.
        _commanderStatusWidget.GetOnSilverPremiumButton().ActivateSpinner();
        (_mediator as CommanderArmyPanelMediator).SpeedupSilverHealCommander(CurrentCommanderId, _commanderStatusWidget.GetOnSilverPremiumButton().PremiumValue);
    }

    private void OnHealSpeedupClick(GameObject go)
    {
        if (_commanderStatusWidget != null && _mediator != null)
        {
            _commanderStatusWidget.GetOnPremiumButton().ActivateSpinner();
            CommanderArmyPanelMediator kotrMediator = _mediator as CommanderArmyPanelMediator;
            if (kotrMediator != null)
            {
                kotrMediator.SpeedupHealCommander(CurrentCommanderId, _commanderStatusWidget.GetOnPremiumButton().PremiumValue);
            }
        }
    }

    private void OnRecallClick(GameObject go)
    {
        (_mediator as CommanderArmyPanelMediator).RecallCommander(CurrentCommanderId);
    }

    private void OnRefreshStatus(GameObject go)
    {
        if (_mediator != null)
        {
            (_mediator as CommanderArmyPanelMediator).RefreshCommanderStatusData(CurrentCommanderId, false);
        }
    }

    private void OnScreenModeChanged(CommandersScreen.ScreenMode mode, params object[] args)
    {
        CommanderArmyPanelMediator kotrMediator = _mediator as CommanderArmyPanelMediator;
        if (kotrMediator == null || _modifySlotWidget == null)
        {
            return;
        }

        // Returning from an equipment or troop edit only restores the grid; any other entry
        // registers mediator events and the service and sets a 0.1 second update interval. Both
        // paths rebuild the tabs.
        if (mode == CommandersScreen.ScreenMode.ARMY_MANAGEMENT)
        {
            if (_lastScreenMode == CommandersScreen.ScreenMode.ARMY_MANAGEMENT_EDIT_EQUIP
                || _lastScreenMode == CommandersScreen.ScreenMode.ARMY_MANAGEMENT_EDIT_TROOPS)
            {
                CurrentPanelMode = Mode.TROOP_GRID;
            }
            else
            {
                _mediator.RegisterEvents();
                kotrMediator.RegisterService();
                UpdateInterval = 0.1f;
                _modifySlotWidget.SlotHasChanged = false;
            }

            if (args != null && args.Length > 0)
            {
                // A first argument that is not a CommanderScreenArgs throws InvalidCastException
                // here.
                CommanderScreenArgs screenArgs = (CommanderScreenArgs)args[0];
                SetupCommanderTabs(screenArgs.commanderIdToShow);
            }
            else
            {
                SetupCommanderTabs();
            }
        }
        else if (mode == CommandersScreen.ScreenMode.ROSTER)
        {
            if (_mediator != null)
            {
                _mediator.UnRegisterEvents(this);
                CancelPeriodicUpdate();
                kotrMediator.UnregsiterService();
            }
        }

        _lastScreenMode = mode;
    }
    /// <summary>
    /// Opens the roster view.
    /// </summary>
    /// <param name="recordHistory">If set to <c>true</c> record the change in history.</param>
    private void OpenRosterView(bool recordHistory)
    {
        CommandersScreenEvent.TriggerSetScreenMode(CommandersScreen.ScreenMode.ROSTER, recordHistory);
    }

    private void OnBackButtonClick(GameObject go)
    {
        OpenRosterView(true);
    }

    public void InitWidgetMediator()
    {
        // Created only once; later calls keep the existing mediator.
        if (_mediator == null)
        {
            _mediator = new CommanderArmyPanelMediator(this);
        }
    }

    public void DestroyWidgetMediator()
    {
        RemoveMediator();
    }

    private object[] CreateCmdDataArr(CommanderData data)
    {
        object[] ret = new object[1];
        // The tab widget receives the commander data wrapped as its single argument, which
        // DontSwitchCommander unwraps again; null marks an empty slot.
        ret[0] = new CommanderTabWidgetData { commanderData = data };
        return ret;
    }

    private void SetupCommanderTabs(int commanderIdToSelect = 0)
    {

        List<CommanderRosterSlot> roster = (_mediator as CommanderArmyPanelMediator).GetCommanderRoster();
        // At most six tabs are made, so a roster of 8 slots shows only slots 0 to 5.
        int amt = Mathf.Min(roster.Count, 6);
        _commanderTabData = new DigitTabData[amt];
        int idxToSelect = 0;
        for (int i = 0; i < amt; i++)
        {
            // OnTabClick parses this id back with int.Parse to find the roster slot.
            _commanderTabData[i].id = i.ToString();
            // An empty slot or a commander id of zero or less becomes an "add" tab with null data.
            if (!roster[i].IsEmpty && roster[i].CommanderId > 0)
            {
                // The default 0 never matches, because occupied slots need an id above 0, so tab 0
                // is selected; e.g. asking for id 7 stored at index 2 selects tab 2.
                if (commanderIdToSelect == roster[i].CommanderId)
                {
                    idxToSelect = i;
                }
                CommanderData data = (_mediator as CommanderArmyPanelMediator).GetCommanderData(roster[i].CommanderId);
                _commanderTabData[i].args = CreateCmdDataArr(data);
                _commanderTabData[i].label = L10NUtils.Localize(string.Format(CMDR_LOC_KEY, roster[i].CommanderId));
            }
            else
            {
                _commanderTabData[i].args = CreateCmdDataArr(null);
                _commanderTabData[i].label = L10NUtils.Localize(CMDR_ADD_LOC_KEY);
            }
        }
        _commanderTabWidget.Init(_commanderTabData, 890f);
        _commanderTabWidget.SelectedIndex = idxToSelect;
        // Simulating a click fires onCommanderSwitch for the selected commander, or opens the
        // roster view if that slot is empty or locked.
        OnTabClick(null, idxToSelect.ToString());
        _mode = Mode.TROOP_GRID;
        UpdatePanelMode();
    }

    public void UpdateCommanderTab(CommanderData data, CommanderRosterSlot rosterSlot)
    {
        // rosterSlot.Index must be below the number of tabs built, which is at most six.
        _commanderTabData[rosterSlot.Index].args = CreateCmdDataArr(data);
        _commanderTabWidget.UpdateTab(_commanderTabData[rosterSlot.Index], rosterSlot.Index);
    }

    public void SubmitChanges()
    {
        // A slot that still names a unit but holds zero troops is sent as empty, e.g. UnitId 5
        // with Count 0 becomes UnitId 0.
        for (int i = 0; i < _mutableArmyList.Count; ++i)
        {
            if (_mutableArmyList[i].UnitId > 0 && _mutableArmyList[i].Count == 0)
            {
                MutableUnitSlot modSlot = _mutableArmyList[i] as MutableUnitSlot;
                if (modSlot != null)
                {
                    modSlot.UnitId = 0;
                }
            }
        }
        CommanderArmyPanelMediator kotrMediator = _mediator as CommanderArmyPanelMediator;
        if (kotrMediator != null)
        {
            kotrMediator.SubmitArmy(CurrentCommanderId, _mutableArmyList);
        }
    }

    public void NotifyHealResponseReceived()
    {
        // Clears the heal button spinners before the status data is requested again.
        _commanderStatusWidget.ResetButtonStates();
        (_mediator as CommanderArmyPanelMediator).RefreshCommanderStatusData(CurrentCommanderId, false);
        UpdateStats();
    }

    public void NotifySquadUpdateComplete()
    {
        CommanderData commanderData = CurrentCommanderData;
        // The stored points are read before the mutable list is rebuilt, so they become the new
        // baseline for UpdateArmyPoints.
        _oldArmyPoints = (_mediator as CommanderArmyPanelMediator).GetArmyPoints(CurrentCommanderId);
        CurrentPanelMode = Mode.TROOP_GRID;

        // The copies are rebuilt from the army the server now holds, so the stats computed next
        // reflect the saved state.
        ClearMutableArmy(commanderData);

        _modifySlotWidget.NotifyNetworkActivityComplete();
        CommanderState commanderState = PreprocessCommanderState(commanderData);

        _troopGrid.SetTroopData(commanderData.Commander.Army.TroopSlots, commanderData.GetUnlockedLevels(), commanderState);
        commanderData.RecalculateCommanderStats(new ArmyDescriptor(_mutableArmyList));
        _originalCommanderStats = commanderData.CommanderStats;

        _originalStrongStats = (_mediator as CommanderArmyPanelMediator).GetStrongVsStats(_mutableArmyList);

        _originalStrongStats = (_mediator as CommanderArmyPanelMediator).GetStrongVsStats(_mutableArmyList);

        UpdateStats();
    }

    public void RefreshSelectedCommander(CommanderData commanderData)
    {
        UpdateWidgetData(commanderData);
    }

    public CommanderStatus GetCommanderStatus()
    {
        return _commanderStatusWidget;
    }

    private void OnTabClick(GameObject go, string id)
    {
        if (_mediator == null)
        {
            return;
        }

        // The id is the roster index assigned in SetupCommanderTabs.
        int idx = int.Parse(id);
        CommanderRosterSlot rosterSlot = (_mediator as CommanderArmyPanelMediator).GetRosterSlot(idx);
        // Empty or locked slots open the roster without recording history instead of switching.
        if (rosterSlot.IsEmpty || rosterSlot.IsLocked)
        {
            OpenRosterView(false);
        }
        else
        {
            onCommanderSwitch.Invoke(rosterSlot.CommanderId);
        }
    }

    public void Reset()
    {
        _modifySlotWidget.SlotHasChanged = false;
    }

    public void SwitchCommander(int commanderId)
    {
        // Setting the mode first resets the edit widgets; CurrentCommanderId must be set before
        // CurrentCommanderData is read, because that lookup is keyed on it.
        CurrentPanelMode = Mode.TROOP_GRID;

        CurrentCommanderId = commanderId;
        _oldArmyPoints = (_mediator as CommanderArmyPanelMediator).GetArmyPoints(CurrentCommanderId);
        CommanderData commanderData = CurrentCommanderData;

        // Baselines are taken from the stored army before ClearMutableArmy replaces the edited
        // copies.
        _originalCommanderStats = commanderData.CommanderStats;
        _originalStrongStats = (_mediator as CommanderArmyPanelMediator).GetStrongVsStats(commanderData.Commander.Army.TroopSlots);

        ClearMutableArmy(commanderData);

        UpdateWidgetData(commanderData);
        _commanderStatusWidget.Reset();
        (_mediator as CommanderArmyPanelMediator).RefreshCommanderStatusData(commanderData.Commander.Id, false);
    }

    private void ClearMutableArmy(CommanderData commanderData)
    {
        //Clear out the troops that are mutable
        _mutableArmyList.Clear();
        // Each stored slot is wrapped in a new MutableUnitSlot, so edits leave the commander's own
        // slots unchanged.
        foreach (IUnitSlot unitSlot in commanderData.Commander.Army.TroopSlots)
        {
            _mutableArmyList.Add(new MutableUnitSlot(unitSlot));
        }
    }

    /// <summary>
    /// Don't switch commander if you select a locked one.
    /// </summary>
    public void DontSwitchCommander()
    {
        // Tabs with null data are skipped; if no tab holds the current commander, idxToSelect
        // stays -1 and the selection is left unchanged.
        int idxToSelect = -1;
        for (int i = 0; i < _commanderTabData.Length; i++)
        {
            CommanderData tabCommanderData = ((CommanderTabWidgetData)_commanderTabData[i].args[0]).commanderData;
            if (tabCommanderData != null && tabCommanderData.Commander.Id == CurrentCommanderId)
            {
                idxToSelect = i;
                break;
            }
        }
        if (idxToSelect >= 0)
        {
            _commanderTabWidget.SelectedIndex = idxToSelect;
        }
    }

    private void UpdateWidgetData(CommanderData commanderData)
    {
        _commanderVisuals.SetCommanderData(commanderData);
        CommanderState commanderState = PreprocessCommanderState(commanderData);
        // The grid shows stored slots, while the stats below use the mutable list.
        _troopGrid.SetTroopData(commanderData.Commander.Army.TroopSlots, commanderData.GetUnlockedLevels(), commanderState);
        UpdateStats();
    }

    public void UpdateStats()
    {
        // Every stat update goes through the mediator, so nothing is refreshed before
        // InitWidgetMediator.
        if (_mediator == null)
        {
            return;
        }
        UpdateArmyPoints();
        UpdateArmyStats();
        UpdateStrongVs();
    }

    private CommanderState PreprocessCommanderState(CommanderData commanderData)
    {
        CommanderState commanderState = commanderData.Commander.State;
        // Injury is shown only when the commander is not idle, and healing overrides both: idle
        // and injured stays IDLE, while injured and healing gives HEALING.
        if (commanderState != CommanderState.IDLE && commanderData.Commander.IsInjured)
        {
            commanderState = CommanderState.INJURED;
        }
        if (commanderData.Commander.IsHealing)
        {
            commanderState = CommanderState.HEALING;
        }
        return commanderState;
    }

    private void UpdateArmyPoints()
    {
        CommanderData commanderData = CurrentCommanderData;
        CommanderState commanderState = PreprocessCommanderState(commanderData);
        int maxArmyPoints = (_mediator as CommanderArmyPanelMediator).GetMaxArmyPoints(commanderData.Commander.Id);
        // An injured or healing commander shows the injured percentage against the old points and
        // ignores pending edits.
        if (commanderState == CommanderState.INJURED || commanderState == CommanderState.HEALING)
        {
            _armyPointsWidget.SetData(ArmyPoints.ArmyPointsState.APS_INJURED,
                _oldArmyPoints, maxArmyPoints, commanderData.Commander.InjuredPercentage);
        }
        else
        {
            int mod = (_mediator as CommanderArmyPanelMediator).GetModifiedArmyPoints(_mutableArmyList);
            // The bar shows the size of the change as a share of the maximum: with 70 edited
            // points, 50 old and 100 max, delta is 20, perc is 0.2, and the state is
            // APS_INCREASING.
            int delta = Mathf.Abs(mod - _oldArmyPoints);
            float perc = (float)delta / maxArmyPoints;
            ArmyPoints.ArmyPointsState aps = mod > _oldArmyPoints ? ArmyPoints.ArmyPointsState.APS_INCREASING : mod < _oldArmyPoints ? ArmyPoints.ArmyPointsState.APS_DECREASING : ArmyPoints.ArmyPointsState.APS_STEADY;

            _armyPointsWidget.SetData(aps, _oldArmyPoints, maxArmyPoints, perc, mod);
        }
    }

    private void UpdateArmyStats()
    {
        CommanderData commanderData = CurrentCommanderData;
        // Recalculation overwrites the commander data's stats using the edited army; the widget
        // then shows them beside the baseline.
        commanderData.RecalculateCommanderStats(new ArmyDescriptor(_mutableArmyList));
        _armyStatsInfo.SetAllArmy(commanderData.CommanderStats, _originalCommanderStats);
    }

    private void UpdateStrongVs()
    {
        // The mediator compares the edited army against the baseline captured at the last switch
        // or squad update.
        StrongVsStats newStats = (_mediator as CommanderArmyPanelMediator).GetStrongVsStatsAndDeltas(_mutableArmyList, _originalStrongStats);
        _strongVsWidget.SetStats(newStats);
    }
}
