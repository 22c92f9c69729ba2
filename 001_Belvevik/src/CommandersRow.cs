/*
 * Builds a fixed row of eight commander buttons in Awoken, optionally each with an action tab, and
 * keeps them in step with the roster. A CommandersRowMediator, created in InitWidgetMediator or by
 * Start, pushes slots into UpdateCommanderFromModel, which binds each button to its commander, an
 * empty state or a locked state. SetCommandersSelectable, SelectCommander and clicks share
 * CommanderIdToSelect, SelectFirstOnStart and _selectedCommanderId, and they report selection
 * through the select callback, gated by the allow-selection callback. ShowUiForSelectedCommander
 * puts add, replace or remove buttons on slots, and clicking one activates or deactivates a
 * commander through CommanderService.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;


/// <summary>
/// A CommanderRow holds a single horizontal row of CommanderStateViews.
/// This component has no knowledge of Commander game objects or Neko.
/// It supports allowing the user to select a Commander, and publishes information as to
/// which commaners are selected and when changed.  It also supports showing a menu over
/// the commander's CommanderStateView allowing the user to remove a commander from the row.
/// </summary>
public class CommandersRow : MediatedUi, IMediatedWidget
{
    #region Constants

    /// <summary>
    /// Number of buttons built in Awoken and number of roster entries read by
    /// ShowUiForSelectedCommander, so the roster must hold at least this many entries.
    /// </summary>
    public static int COMMANDERS_SIZE = 8;

    #endregion

    #region Delegates

    /// <summary>
    /// Returns whether the given commander may be selected. It is consulted on clicks and in
    /// SetCommandersSelectable unless selection is forced.
    /// </summary>
    public delegate bool AllowCommanderSelection(Int32 commanderId);

    public delegate void CommanderChangeHandler(CommanderData commander);

    #endregion

    #region Delegates - OnCommanderAdd

    public delegate void OnCommanderAdd(Int32 commanderId, Int32 index);

    #endregion

    #region Delegates - OnCommanderRemove

    public delegate void OnCommanderRemove(Int32 commanderId, Int32 index);

    #endregion

    #region Delegates - OnCommanderSelect

    public delegate void OnCommanderSelect(CommanderData commander);

    #endregion

    #region Properties - Public
    #region Properties - Public - CommanderIdToSelect

    /// <summary>
    /// Commander the next SetCommandersSelectable pass should select. A value of 0 asks for none,
    /// and deselecting all resets it to 0.
    /// </summary>
    public int CommanderIdToSelect { get; private set;}

    #endregion

    #region Properties - Public - SelectFirstOnStart

    /// <summary>
    /// When true, SetCommandersSelectable picks the first occupied slot even if CommanderIdToSelect
    /// names a later one. SelectCommander and deselect-all turn it off.
    /// </summary>
    public bool SelectFirstOnStart
    {
        get
        {
            return _selectFirstOnStart;
        }
        set
        {
            _selectFirstOnStart = value;
        }
    }

    #endregion

    #region Properties - Public - SelectedCommanderId

    public int SelectedCommanderId
    {
        get
        {
            return _selectedCommanderId;
        }
    }

    #endregion

    #region Properties - Public - IsStarted

    /// <summary>
    /// Set at the end of Start. Until then SelectCommander only records the requested id, and Start
    /// applies it.
    /// </summary>
    public bool IsStarted
    {
        get
        {
            return _started;
        }
    }

    #endregion
    #endregion

    #region Variables - Serializable

    /// <summary>
    /// Read once per button in Awoken and passed to its CommanderStateView.
    /// </summary>
    public Color DefaultStatusColor = Utilities.KOTR_LightGrey_Color;

    [SerializeField]
    private GameObject _statusButtonPrefab;

    [SerializeField]
    private GameObject _commanderActionTabPrefab;

    /// <summary>
    /// When this is set and a tab prefab is assigned, Awoken attaches a CommanderActionTab to every
    /// button.
    /// </summary>
    [SerializeField]
    private bool _addCommanderActionTabPrefab;

    /// <summary>
    /// Current selectability, which SetCommandersSelectable overwrites and StatusButtonClicked
    /// checks before selecting.
    /// </summary>
    [SerializeField]
    private bool _commanderSelectable;

    /// <summary>
    /// Overrides the flag above: clicks select without asking the allow callback, and
    /// SetCommandersSelectable always forces selection and keeps the flag true.
    /// </summary>
    [SerializeField]
    private bool _commanderSelectableAlways;

    [SerializeField]
    private bool _statusButtonsShowTextBg;

    /// <summary>
    /// Serialized with eight entries, but Awoken replaces every entry with a fresh instance of the
    /// status button prefab.
    /// </summary>
    [SerializeField]
    private StatusButton[] _commandersArr = new StatusButton[COMMANDERS_SIZE];

    [SerializeField]
    private bool _selectFirstOnStart = true;

    #endregion

    #region Variables - Private

    private CommanderChangeHandler _onCommanderChange;

    /// <summary>
    /// Fired only for updates whose commander id equals _selectedCommanderId.
    /// </summary>
    private CommanderChangeHandler _onSelectedCommanderChange;

    private AllowCommanderSelection _allowCommanderSelection;

    private OnCommanderSelect _onCommanderSelect;

    private OnCommanderAdd _onCommanderAdd;

    private OnCommanderRemove _onCommanderRemove;

    private IUIStateManager _stateManager;

    private bool _started;

    private IStatusButtonScrollingGrid _statusButtonGrid;

    /// <summary>
    /// Starts non-positive, so the greater-than-zero check in ShowRosterUI treats the row as having
    /// no selection until a commander is chosen.
    /// </summary>
    private int _selectedCommanderId = -4;

    #endregion

    #region Functions - Public
    #region Functions - Public - EnableArrowButtons

    public void EnableArrowButtons(bool enabled)
    {
        // Forwards to the grid component found in Awoken, so this call and the other grid wrappers
        // need Awoken to have run.
        _statusButtonGrid.EnableArrowButtons(enabled);
    }

    #endregion

    #region Functions - Public - HaveCommandersAwayFromKingdom

    public bool HaveCommandersAwayFromKingdom()
    {
        // With no mediator there is nothing to ask, so the answer is false.
        if(_mediator != null)
        {
            return ((CommandersRowMediator)_mediator).HaveCommandersAwayFromKingdom();
        }

        return false;
    }

    #endregion

    #region Functions - Public - HasActiveCommanders

    public bool HasActiveCommanders()
    {
        // Reads the roster from CommanderService instead of from the buttons, so the answer
        // reflects the model even before any update reaches the row.
        foreach (CommanderRosterSlot slot in CommanderService.GetCommanderRoster())
        {
            if (slot.CommanderId > 0)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region Functions - Public - SetCommandersSelectable

    public void SetCommandersSelectable(bool selectable, bool deselectAll = false, bool forceSelection = false)
    {
        _commanderSelectable = selectable;

        // The always flag overrides the caller. Selection is forced past the allow callback and
        // the field stays true, while the buttons below still receive the caller's selectable
        // value.
        if(_commanderSelectableAlways)
        {
            forceSelection = true;

            if(!_commanderSelectable) _commanderSelectable = _commanderSelectableAlways;
        }

        Boolean foundCommanderToSelect = false;
        // Stops at the first missing button. Buttons whose view holds no commander, with an id of
        // 0 or less, are left untouched.
        for (int i = 0; i < COMMANDERS_SIZE; i++)
        {
            if (_commandersArr[i] == null)
            {
                break;
            }

            CommanderStateView commanderState = _commandersArr[i].GetComponent<CommanderStateView>();

            if (commanderState.CommanderId > 0)
            {
                _commandersArr[i].Selectable = selectable;

                // Deselecting all also clears every pending request, so a later pass won't
                // re-select a commander on its own.
                if (deselectAll)
                {
                    _commandersArr[i].Selected = false;
                    // Prevent a commander from being auto-selected when switching to a tab's commander selection screen
                    CommanderIdToSelect = 0;
                    SelectFirstOnStart = false;
                    _selectedCommanderId = -4;
                }
                else
                {
                    // Only the first match counts: the slot holding CommanderIdToSelect or, while
                    // SelectFirstOnStart is true, the first occupied slot. For ids [0, 12, 7] with
                    // SelectFirstOnStart true, slot 1 holding id 12 matches and slot 2 is
                    // deselected. The match is taken even if the allow callback rejects it, so no
                    // later slot is tried.
                    if (!foundCommanderToSelect && (commanderState.CommanderId == CommanderIdToSelect || SelectFirstOnStart))
                    {
                        foundCommanderToSelect = true;
                        if (forceSelection || (_allowCommanderSelection != null && _allowCommanderSelection(commanderState.CommanderId)))
                        {
                            // With selectable false the button stays unselected, yet
                            // _selectedCommanderId still records the matched commander.
                            _commandersArr[i].Selected = selectable;
                            _selectedCommanderId = commanderState.CommanderId;

                            // call onCommanderSelect when the user selects a valid/selectable commander (or when the screen is loaded)
                            if (_onCommanderSelect != null && selectable)
                            {
                                _onCommanderSelect(CommanderService.GetCommander(commanderState.CommanderId));
                            }
                        }
                    }
                    else
                    {
                        _commandersArr[i].Selected = false;
                    }
                }
            }
        }

        // call onCommanderSelect to unselect the selected commander
        if(deselectAll || CommanderIdToSelect == 0)
        {
            // A null selection is sent only when SelectFirstOnStart is off, so with its default of
            // true and CommanderIdToSelect at 0 nothing is sent.
            if (!SelectFirstOnStart && _onCommanderSelect != null && selectable)
            {
                _onCommanderSelect(null);
            }
        }

        // Logs when a requested commander sits in no occupied slot.
        if (CommanderIdToSelect > 0 && !foundCommanderToSelect)
        {
            Logger.LogUi(LogLevel.ERROR, "Commander not found");
        }
    }

    #endregion
    #endregion

    #region Functions - Private
    #region Functions - Private - Awoken

    protected override void Awoken()
    {
        // The scrolling grid must be on this same GameObject. It is capped at COMMANDERS_SIZE and
        // receives each button in slot order.
        _statusButtonGrid = (IStatusButtonScrollingGrid)GetComponent(typeof(IStatusButtonScrollingGrid));
        _statusButtonGrid.SetMaxNumCommanders(COMMANDERS_SIZE);

        _stateManager = ClientSingleton.Instance.UIStateManager;

        for (int i = 0; i < COMMANDERS_SIZE; i++)
        {
            _commandersArr[i] = ((GameObject)Instantiate(_statusButtonPrefab)).GetComponent<StatusButton>();

            if(_addCommanderActionTabPrefab && _commanderActionTabPrefab != null && _commandersArr[i] != null)            
            {
                GameObject commanderActionTabClone = (GameObject)Instantiate(_commanderActionTabPrefab);
                // The tab is made a child of its button at a fixed local offset, and its Index
                // records the slot number.
                commanderActionTabClone.transform.parent = _commandersArr[i].gameObject.transform;
                commanderActionTabClone.transform.localPosition = new Vector3(41, 68, 0);
                commanderActionTabClone.transform.localScale    = Vector3.one;

                CommanderActionTab commanderActionTab = commanderActionTabClone.GetComponent<CommanderActionTab>();

                commanderActionTab.ActionCallback += PerformCommanderAction;
                commanderActionTab.Index = i;

                // Each tab listens to clicks on its own button and, through the line below, to
                // every selection the row reports, including those made by
                // SetCommandersSelectable.
                _commandersArr[i].onClick                       += commanderActionTab.StatusButtonClicked;

                // Subscribed straight to the field, so the remove-then-add in
                // SuscribeCommanderSelect for other callers leaves these tab handlers attached.
                _onCommanderSelect                              += commanderActionTab.CommanderWasSelected;
            }

            _commandersArr[i].onClick += StatusButtonClicked;
            _statusButtonGrid.Add(_commandersArr[i]);
            CommanderStateView commanderState = _commandersArr[i].GetComponent<CommanderStateView>();

            // Every button starts in the Normal state with no action button, unselected and
            // unselectable, until UpdateCommanderFromModel and SetCommandersSelectable fill it in.
            commanderState.SetDefaultStatusColor(DefaultStatusColor);
            commanderState.SetState(CommanderStateView.State.Normal);
            commanderState.ShowNoButton();
            commanderState.ShowBottomTextBg(_statusButtonsShowTextBg);
            _commandersArr[i].Selected = false;
            _commandersArr[i].Selectable = false;
        }
    }
    #endregion

    #region Functions - Private -
    #region Functions - Private - - Void PerformCommanderAction()

    private void PerformCommanderAction(CommanderActionButton.CommanderActions action, int rosterIndex, int commanderId)
    {
        // Recall and gold actions go to the mediator and are dropped if no mediator exists yet.
        if(action == CommanderActionButton.CommanderActions.Recall || action == CommanderActionButton.CommanderActions.GoldAction) // ie recall or link to gold
        {
            if(_mediator != null)
            {
                ((CommandersRowMediator)_mediator).PerformCommanderAction(action, rosterIndex, commanderId);        
            }

            return;
        }

        if (action == (CommanderActionButton.CommanderActions.ShowInCommandersScreen))
        {

            // Opens the commanders screen in roster mode, focused on this commander.
            CommanderScreenArgs args;
            args                = new CommanderScreenArgs();
            args.commanderIdToShow = commanderId;
            args.mode = CommandersScreen.ScreenMode.ROSTER;

            GameObject commandersScreenGo = _stateManager.InstantiateUI("CommandersScreen", args);
            ClientSingleton.Instance.UIStateManager.ShowUI(commandersScreenGo);
            return;
        }

        if(action == CommanderActionButton.CommanderActions.ShowDefencesScreen)
        {
            GameObject defensesScreen = _stateManager.InstantiateUI("DefensesScreen");
            Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager.ShowUI(defensesScreen);
            return;
        }

        if(action == CommanderActionButton.CommanderActions.ViewOnMap)
        {
            CommanderData commanderData = (_mediator as CommandersRowMediator).GetCommander(commanderId);

            if(commanderData != null)
            {
                CommanderState state = commanderData.Commander.State;
                
                // A gathering commander is shown at its resource tile when one is set, otherwise
                // at the last point of its deployment path.
                if(state == CommanderState.GATHERING)
                {
                    if(commanderData.ResourceTile != null)
                    {
                        ClientSingleton.ShowMapPoint(((Tile)commanderData.ResourceTile).Point);
                    }
                    else
                    {
                        int count = commanderData.Commander.DeploymentData.Path.Points.Count;
                        MapPoint currentPoint = commanderData.Commander.DeploymentData.Path.Points[count - 1];
                        ClientSingleton.ShowMapPoint(currentPoint);
                    }
                }
                else if (state == CommanderState.TRAVELLING)
                {
                    // A travelling commander is shown at the last point of its path.
                    int count = commanderData.Commander.DeploymentData.Path.Points.Count;
                    MapPoint currentPoint = commanderData.Commander.DeploymentData.Path.Points[count - 1];
                    ClientSingleton.ShowMapPoint(currentPoint);
                }
                else
                {
                    // Any other state is followed along its path. The tracking key joins the id
                    // and the state name, so commander 12 gives "12_" followed by the state name.
                    ClientSingleton.TrackOnPath(commanderId + "_" + state.ToString() , commanderData.Commander.NearestTravelingPoint());
                }
            }
        }
    }

    #endregion
    #endregion

    #region Functions - Private - Start

    void Start()
    {
        // The mediator and the initial selection are set up only when no mediator was made
        // earlier. Otherwise the existing mediator is kept and selection waits for a later
        // SetCommandersSelectable or SelectCommander call.
        if (_mediator == null)
        {
            InitWidgetMediator();
            SetCommandersSelectable(_commanderSelectable);
        }
        // From here on SelectCommander applies the selection at once.
        _started = true;
    }

    #endregion

    #region Functions - Private - SetGridWidth

    public void SetGridWidth(float width)
    {
        _statusButtonGrid.SetGridWidth(width, Vector2.zero, false, Vector2.zero);
    }

    #endregion

    #region Functions - Private - SelectCommander

    public void SelectCommander(Int32 commanderId, Boolean forceSelection = false)
    {
        // The request turns off SelectFirstOnStart so the named commander is chosen rather than
        // the first slot. An id of 0 is passed on as deselect-all.
        CommanderIdToSelect = commanderId;
        SelectFirstOnStart = false;
        if (_started)
        {
            SetCommandersSelectable(true, commanderId == 0, forceSelection);
        }
    }

    #endregion

    #region Functions - Private - ShowUiForSelectedCommander

    public void ShowUiForSelectedCommander(CommanderData commander)
    {
        // The selection is recorded before the checks below, and for each slot the first matching
        // branch decides its button.
        _selectedCommanderId = commander.Id;
        List<CommanderRosterSlot> roster = CommanderService.GetCommanderRoster();
        for (int i = 0; i < COMMANDERS_SIZE; i++)
        {
            // The roster is indexed by button position, so roster entry i drives button i.
            CommanderRosterSlot rosterSlot = roster[i];
            Commander inRosterCommander = null;

            if (rosterSlot.CommanderId > 0)
            {
                inRosterCommander = CommanderService.GetCommander(rosterSlot.CommanderId).Commander;
            }

            CommanderStateView commanderState = _commandersArr[i].GetComponent<CommanderStateView>();

            // if it's an unlocked roster row
            if (!rosterSlot.IsLocked)
            {
                // if the roster slot has an injured commander (not selectable),
                // show the 'NoButton' state (don't replace/remove injured commanders)
                if (inRosterCommander != null && (inRosterCommander.IsInjured || inRosterCommander.IsHealing))
                {
                    // Injured or healing commanders keep their slot and get no button.
                    commanderState.ShowNoButton();
                }
                else if (inRosterCommander != null && inRosterCommander.State != CommanderState.DEFENDING && inRosterCommander.State != CommanderState.IDLE)
                {
                    // Commanders in any state other than DEFENDING or IDLE can't be swapped, so
                    // they get no button either.
                    commanderState.ShowNoButton();
                }
                else  if (commander.IsLocked && !rosterSlot.IsEmpty)
                {
                    // A locked commander is offered removal on every occupied slot whose occupant
                    // passed the checks above.
                    commanderState.ShowRemoveButton();
                }
                else if (commander.IsRostered && rosterSlot.IsEmpty)
                {
                    // the commander is rostered and the slot is empty, so the commander doesn't belong here.  show nothing.
                    commanderState.ShowNoButton();
                }
                else if (commander.IsRostered)
                {
                    // An empty slot was handled just above, so a rostered commander gets a remove
                    // button on each remaining occupied slot.
                    commanderState.ShowRemoveButton();
                }
                else if (commander.Id == commanderState.CommanderId && _selectedCommanderId == commander.Id && !commander.IsRostered)
                {
                    // Past the rostered branches the chosen commander is unrostered, and the slot
                    // whose view already holds it gets an add button.
                    commanderState.ShowAddButton();
                }
                else if (commander.Id == commanderState.CommanderId && !commander.IsRostered)
                {
                    commanderState.ShowNoButton();
                }
                else if (commander.Id == commanderState.CommanderId)
                {
                    commanderState.ShowRemoveButton();
                }
                else if (rosterSlot.IsEmpty && !commander.IsLocked)
                {
                    // For example, with unrostered commander 15 chosen, an empty unlocked slot
                    // shows Add, and a slot holding idle commander 9 falls through to Replace.
                    commanderState.ShowAddButton();
                }
                else if (!rosterSlot.IsEmpty && commander.Id != commanderState.CommanderId)
                {
                    commanderState.ShowReplaceButton();
                }
                else
                {
                    commanderState.ShowNoButton();
                }
            }
            else
            {
                // Locked slots never get an action button.
                commanderState.ShowNoButton();
            }
        }
    }

    #endregion

    #region Functions - Private - IndexOfButton

    /// <summary>
    /// Returns one past the matching index because ret is incremented after the match, and the
    /// click handler subtracts 1. A button at index 2 yields 3, so ActivateCommander receives 2. If
    /// no button matches, the array length is returned.
    /// </summary>
    private int IndexOfButton(StatusButton button)
    {
        int ret = 0;

        Boolean found = false;
        while (!found && ret < _commandersArr.Length)
        {
            if (_commandersArr[ret].Equals(button))
            {
                found = true;
            }
            ret++;
        }
        return ret;
    }

    #endregion

    #region Functions - Private - OnClick

    private void StatusButtonClicked(GameObject go)
    {
        CommanderStateView commanderState = go.GetComponent<CommanderStateView>();
        int rosterId = IndexOfButton(go.GetComponent<StatusButton>());

        // if the commander gets added or replaced
        if (commanderState.ActionState == CommanderStateView.ButtonState.Add || commanderState.ActionState == CommanderStateView.ButtonState.Replace)
        {
            // Puts the currently selected commander into this slot, turning the result of
            // IndexOfButton back into a slot index.
            CommanderService.ActivateCommander(_selectedCommanderId, (rosterId - 1));
        }
        //if the commander is removed
        else if (commanderState.ActionState == CommanderStateView.ButtonState.Remove)
        {
            // Removes whatever commander this button currently shows.
            CommanderService.DeactivateCommander(commanderState.CommanderId);
        }

        // The roster actions above run whatever the selectability, but the selection below happens
        // only when one of the flags allows it.
        if (_commanderSelectable || _commanderSelectableAlways)
        {
            if (commanderState.CommanderId > 0)
            {
                if (_commanderSelectableAlways || (_allowCommanderSelection != null && _allowCommanderSelection(commanderState.CommanderId)))
                {
                    _selectedCommanderId = commanderState.CommanderId;
                    // Clear every button so only the clicked one stays selected.
                    for (int i = 0; i < COMMANDERS_SIZE; i++)
                    {
                        _commandersArr[i].Selected = false;
                    }

                    commanderState.GetComponent<StatusButton>().Selected = true;

                    if (_onCommanderSelect != null)
                    {
                        _onCommanderSelect(CommanderService.GetCommander(_selectedCommanderId));
                    }
                }
            }
            else if (_onCommanderSelect != null)
            {
                // Clicking an empty slot reports no selection and leaves _selectedCommanderId
                // unchanged.
                _onCommanderSelect(null);
            }
        }
    }

    #endregion
    #endregion

    #region Functions - Public
    public void ShowRosterUI(bool show)
    {
        if (!show)
        {
            // Hiding clears the action buttons on every slot, while showing rebuilds them only
            // when a commander is selected.
            for (int i = 0; i < COMMANDERS_SIZE; i++)
            {
                if (_commandersArr[i] != null)
                {
                    CommanderStateView commanderState = _commandersArr[i].GetComponent<CommanderStateView>();
                    commanderState.ShowNoButton();
                }
            }
        }
        else
        {
            if (_selectedCommanderId > 0)
            {
                this.ShowUiForSelectedCommander(CommanderService.GetCommander(_selectedCommanderId));
            }
        }
    }

    #region Functions - Public - SubscribeCommanderChange

    public void SubscribeCommandersChange(CommanderChangeHandler callback, Boolean unSubscribe = false)
    {
        // Removing first prevents duplicates, and passing unSubscribe as true stops after the
        // removal. The subscribe methods below follow the same pattern.
        _onCommanderChange -= callback;

        if (!unSubscribe)
        {
            _onCommanderChange += callback;
        }
    }

    #endregion

    #region Functions - Public - SubscribeSelectedCommanderChange

    public void SubscribeSelectedCommanderChange(CommanderChangeHandler callback, Boolean unSubscribe = false)
    {
        _onSelectedCommanderChange -= callback;

        if (!unSubscribe)
        {
            _onSelectedCommanderChange += callback;
        }
    }

    #endregion

    #region Functions - Public - SubscribeAllowCommanderSelect

    public void SubscribeAllowCommanderSelection(AllowCommanderSelection callback, Boolean unSubscribe = false)
    {
        _allowCommanderSelection -= callback;

        if (!unSubscribe)
        {
            _allowCommanderSelection += callback;
        }
    }

    #endregion

    #region Functions - Public - SuscribeCommanderSelect

    public void SuscribeCommanderSelect(OnCommanderSelect callback, Boolean unSubscribe = false)
    {
        _onCommanderSelect -= callback;

        if (!unSubscribe)
        {
            _onCommanderSelect += callback;
        }
    }

    #endregion

    #region Functions - Public - SuscribeCommanderAdd

    public void SuscribeCommanderAdd(OnCommanderAdd callback, Boolean unSubscribe = false)
    {
        _onCommanderAdd -= callback;

        if (!unSubscribe)
        {
            _onCommanderAdd += callback;
        }
    }

    #endregion

    #region Functions - Public - SuscribeCommanderRemove

    public void SuscribeCommanderRemove(OnCommanderRemove callback, Boolean unSubscribe = false)
    {
        _onCommanderRemove -= callback;

        if (!unSubscribe)
        {
            _onCommanderRemove += callback;
        }
    }

    #endregion

    #region Functions - Widget Mediator initializations

    public void InitWidgetMediator()
    {
        _mediator = new CommandersRowMediator(this);
        UpdateInterval = 0.1f; // 10 times/second
    }

    public void DestroyWidgetMediator()
    {
        RemoveMediator();
    }

    #endregion
    #endregion

    #region Functions - INotificationCenter
    #region Functions - INotificationCenter - UpdateCommanderFromModel

    //When our mediator calls this, the Commander was sent new information
    public void UpdateCommanderFromModel(CommanderData commanderData, CommanderRosterSlot slot)
    {
        //let things know a commander was updated to be current
        if (_onCommanderChange != null)
        {
            // Sent for every update, including ones whose commanderData is null.
            _onCommanderChange(commanderData);
        }

        // let things know if the updated commander was the selected commander to be current
        if (_onSelectedCommanderChange != null && commanderData != null && commanderData.Id == _selectedCommanderId)
        {
            // Lets listeners track the selected commander without filtering updates themselves.
            _onSelectedCommanderChange(commanderData);
        }

        // if we didn't get a slot back, empty out any slot this commander is in
        if (slot == null)
        {
            // No slot means the commander left the roster, so the first button showing it is
            // cleared and the search stops.
            for (int i = 0; i < COMMANDERS_SIZE; i++)//check all slots
            {
                if (_commandersArr[i] == null)
                {
                    continue;// skip any checks if the slot does not exist.
                }

                CommanderStateView commanderState = _commandersArr[i].GetComponent<CommanderStateView>();

                // When commanderData is null, the first existing button is cleared whatever it
                // holds. The check for a non-zero id keeps slots that are already empty from
                // matching.
                if (commanderData == null || (commanderState.CommanderId == commanderData.Id && commanderState.CommanderId != 0))
                {
                    commanderState.ShowEmptySlotState();
                    // Nullify this commander id
                    commanderState.CommanderId = 0;
                    break;// we've set this commander state to null, no need to look further
                }
            } //for slots

            return;
        }

        // slot.Index must lie between 0 and COMMANDERS_SIZE minus 1 to address a button.
        CommanderStateView commanderView = _commandersArr[slot.Index].GetComponent<CommanderStateView>();
        // Get the CommanderActionTab, may be null.
        CommanderActionTab tab = _commandersArr[slot.Index].GetComponentInChildren<CommanderActionTab>();

        // An empty slot's id is reset to 0, so selection passes and the null-slot search above
        // skip it.
        if (slot.IsEmpty && !slot.IsLocked)
        {
            commanderView.ShowEmptySlotState();
            // Nullify this commander id
            commanderView.CommanderId = 0;

        }
        else if (slot.IsLocked)
        {
            // Locked slots keep their commander id, and only the display changes.
            commanderView.ShowLockedSlotState();
        }
        else
        {
            // call this here if we have a commander or are removing one
            commanderView.SetCommanderData(commanderData);

            // Forward information to the CommanderActionTab, if it exists.
            if (tab != null)
            {
                tab.SetCommanderData(commanderData);
            }
        }
    }
    #endregion
    #endregion

    #region Functions - Public - SetNumCommandersRostered

    public void SetNumCommandersRostered(int numCommandersRostered)
    {
        _statusButtonGrid.SetNumCommandersRostered(numCommandersRostered);
    }

    #endregion
}
