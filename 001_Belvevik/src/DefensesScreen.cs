/*
 * Shows the defense state of five districts: each district's wall level and HP, and which
 * commander guards it. It also offers slot buttons to assign a selected idle commander or remove a
 * defender. A slot index ties _districtIds, _statusPositions, the generated status buttons and
 * every serialized per-district list together, so all of them must follow the district order.
 * InitUI creates a mediator and subscribes to the HUD commander bar; its selection events update
 * _idleCommanderSelected and redraw the slots through UpdateDefendingCommanders. Slot clicks raise
 * OnAssignment or OnRemoval, and HideUI plays the hide tweens, removes the mediator and
 * unsubscribes.
 */
using Belvevik.Kotr;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DefensesScreen : MediatedUi, IUIManaged
{
    /// <summary>
    /// Called with the commander's id and the district id of the clicked slot.
    /// </summary>
    public delegate void CommanderAssignement(int commanderId, string districtId);

    #region Serialized ui G.O.s

    [SerializeField]
    private UIImageButton _closeButton = null;

    [SerializeField]
    private TweenGroup _showHideGroup = null;

    [SerializeField]
    private GameObject _commanderStatusButtonHolder;

    [SerializeField]
    private List<UILabel> _wallLevelLabels;

    [SerializeField]
    private List<Vector3> _statusPositions;

    [SerializeField]
    private List<UISprite> _wallDamageIcons;

    [SerializeField]
    private List<CommanderStateView> _statusButtons;

    [SerializeField]
    private List<WallsStatsHolder> _wallsStatsHolder;

    [SerializeField]
    private List<UILabel> _wallsDamagedLabel;

    [SerializeField]
    private GameObject _commanderDetailsColumnHolder;

    [SerializeField]
    private List<GameObject> _districtSlotSpinnerWheels;

    [SerializeField]
    private UILabel _commanderFeedbackLabel;

    #endregion

    /// <summary>
    /// Both delegates are invoked from DistrictSlotClicked; a click does nothing while the matching
    /// delegate is null.
    /// </summary>
    public CommanderAssignement OnRemoval;
    public CommanderAssignement OnAssignment;

    /// <summary>
    /// Optional extra handlers that ShowUI and HideUI add to the tween group's finish event after
    /// the state manager's callback.
    /// </summary>
    public TweenGroup.AllTweensCompleted SecondaryShowCallback { get; set; }
    public TweenGroup.AllTweensCompleted SecondaryHideCallback { get; set; }

    private HudCommandersBar _commandersRow;
    /// <summary>
    /// Holds the commander picked in the commander bar when it qualifies for assignment; while set,
    /// empty slots can offer an assign button. Every slot click clears it.
    /// </summary>
    private CommanderData _idleCommanderSelected;
    /// <summary>
    /// The last data passed to UpdateDefendingCommanders, keyed by district id, so selection
    /// changes can redraw without new data.
    /// </summary>
    private Dictionary<string, CommanderData> _currentData;

    private List<string> _districtIds;

    private IUIStateManager _stateManager;

    public DefensesScreen()
    {
        // This order defines the slot order, from the timber production constant at index 0 to the
        // keep at index 4; every per-district list is indexed the same way.
        _districtIds = new List<string> { Utilities.DISTRICT_TIMBER_PRODUCTION, Utilities.DISTRICT_STONE_PRODUCTION, Utilities.DISTRICT_ORE_PRODUCTION, Utilities.DISTRICT_FOOD_PRODUCTION, Utilities.DISTRICT_KEEP };
    }

    #region MonoBehaviour methods

    protected override void Awake()
    {
        base.Awake();

        _stateManager = ClientSingleton.Instance.UIStateManager;

        // Buttons are built in Awake, so they exist before InitUI or any data update.
        CreateStatusButtons();

        UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;
    }

    #endregion

    protected void OnCloseClick(GameObject go)
    {
        Close();
    }

    public void Close()
    {
        _stateManager.HideUI(gameObject);
    }

    public void UpdateWallLevels(Dictionary<string, WallState> walls, Dictionary<string, DistrictDefenseStats> defenseStats)
    {
        // The index i follows _districtIds and advances even for a missing district, so later
        // districts still line up with their labels.
        int i = 0;
        foreach (string districtId in _districtIds)
        {
            // A missing district is only logged, and its labels keep whatever they showed before.
            if (walls.ContainsKey(districtId))
            {
                _wallLevelLabels[i].text = L10NUtils.LocalizeNumber(walls[districtId].Level);
                // An offline wall is tinted red and shows the damage icon and label instead of the
                // HP stats.
                _wallLevelLabels[i].color = walls[districtId].Online ? Color.white : Utilities.KOTR_Red_Color;
                _wallDamageIcons[i].gameObject.SetActive(!walls[districtId].Online);
                _wallsDamagedLabel[i].gameObject.SetActive(!walls[districtId].Online);
                _wallsStatsHolder[i].gameObject.SetActive(walls[districtId].Online);
                // This also runs for offline walls, so the hidden holder still tweens to the new
                // HP; defenseStats must hold every key found in walls, or the indexer throws
                // KeyNotFoundException.
                _wallsStatsHolder[i].SetData(defenseStats[districtId].hp);
            }
            else
            {
                Belvevik.Lumberjack.Logger.LogUi(LogLevel.WARN, string.Format("District {0} not found in walls", districtId));
            }
            ++i;
        }
    }


    private void CreateStatusButtons()
    {
        int i = 0;
        // Clears any serialized entries so the list holds only the buttons generated below.
        _statusButtons.Clear();
        // One button is created per serialized position; more positions than district ids would
        // make _districtIds[i] throw ArgumentOutOfRangeException.
        foreach (Vector3 position in _statusPositions)
        {
            GameObject buttonGameObject = Utilities.InstantiatePrefab("CommanderStatusButton", _commanderStatusButtonHolder, true);
            CommanderStateView btn = buttonGameObject.GetComponent<CommanderStateView>();
            btn.OnSelectedCallback += DistrictSlotClicked;
            // UpdateDefendingCommanders looks up commanders by view.name, so the district id
            // stored here is what links a slot to its data.
            btn.name = _districtIds[i]; // We need this for selection calculation
            btn.gameObject.GetComponent<StatusButton>().Selected = false;
            btn.SetDefaultStatusColor(Utilities.KOTR_Transparent_Color);
            btn.ShowNoButton();
            btn.ShowEmptySlotState();
            btn.gameObject.transform.localPosition = position;
            _statusButtons.Add(btn);
            ++i;
        }
    }

    private void DistrictSlotClicked(CommanderStateView view)
    {
        // The action state comes from the Show*Button calls in UpdateDefendingCommanders and
        // decides whether a click assigns or removes.
        if (view.ActionState == CommanderStateView.ButtonState.Assign)
        {
            if (OnAssignment != null && _idleCommanderSelected != null)
            {
                // Both lookups give the clicked view's slot index; that slot's spinner stays
                // visible until the next UpdateDefendingCommanders hides all spinners.
                int districtSlotIndex = _statusButtons.FindIndex(cmdStateView => view == cmdStateView);
                view.ShowNoButton();
                _districtSlotSpinnerWheels[districtSlotIndex].SetActive(true);
                string districtId = _districtIds[_statusButtons.IndexOf(view)];
                OnAssignment(_idleCommanderSelected.Commander.Id, districtId);
                Belvevik.Kotr.Events.Commander.TriggerOnCommanderStateChangeRequest(_idleCommanderSelected.Commander.Id);
            }
        }
        else if (view.ActionState == CommanderStateView.ButtonState.Remove)
        {
            if (OnRemoval != null)
            {
                view.ShowNoButton();
                string districtId = _districtIds[_statusButtons.IndexOf(view)];
                OnRemoval(view.CommanderId, districtId);
                Belvevik.Kotr.Events.Commander.TriggerOnCommanderStateChangeRequest(view.CommanderId);
            }
        }

        // Cleared after every click, whatever the action, so the next assignment needs a fresh
        // selection.
        _idleCommanderSelected = null;
    }

    public void UpdateDefendingCommanders(Dictionary<string, CommanderData> commanders)
    {
        // Stored so SelectedChanged and CommanderSelected can redraw from it later.
        _currentData = commanders;

        //If the selected commander no longer avaliable
        if (_idleCommanderSelected != null)
        {
            // If the selected commander's id appears among the defenders, the selection is dropped
            // so empty slots stop offering assignment; null entries are skipped.
            foreach (CommanderData data in commanders.Values)
            {
                if (data != null)
                {
                    if (data.Commander.Id.Equals(_idleCommanderSelected.Commander.Id))
                    {
                        _idleCommanderSelected = null;
                        break;
                    }
                }
            }
        }

        foreach (CommanderStateView view in _statusButtons)
        {
            if (commanders.ContainsKey(view.name))
            {
                view.SetCommanderData(commanders[view.name]);
                // Injured or healing defenders get no button, so only healthy ones can be removed.
                if (commanders[view.name].Commander.IsInjured || commanders[view.name].Commander.IsHealing)
                {
                    view.ShowNoButton();
                }
                else
                {
                    view.ShowRemoveButton();
                }
            }
            else
            {
                view.ShowEmptySlotState();
                // Replaces any id left from a previous defender.
                view.CommanderId = -2;
                // An empty slot offers assignment only while a selected commander is neither
                // injured nor healing.
                if (_idleCommanderSelected != null)
                {
                    if (!_idleCommanderSelected.Commander.IsInjured && !_idleCommanderSelected.Commander.IsHealing)
                    {
                        view.ShowAssignButton();
                    }
                    else
                    {
                        view.ShowNoButton();
                    }
                }
                else
                {
                    view.ShowNoButton();
                }
            }
        }

        // Every spinner is hidden on each update, which ends the wait shown since a slot click.
        foreach (GameObject spinner in _districtSlotSpinnerWheels)
        {
            spinner.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the commanders screen in army-management mode, focused on the given commander.
    /// </summary>
    private void ViewArmy(int commanderId)
    {
        CommanderScreenArgs args = new CommanderScreenArgs();
        args.commanderIdToShow = commanderId;
        args.mode = CommandersScreen.ScreenMode.ARMY_MANAGEMENT;

        GameObject commandersScreen = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager.InstantiateUI("CommandersScreen", new object[] { args });
        _stateManager.ShowUI(commandersScreen);
    }

    /// <summary>
    /// Reacts to a change of selection in the bar by keeping the commander only when it is idle,
    /// then redraws from the stored data. Injury is not checked here, but UpdateDefendingCommanders
    /// still withholds the assign button for injured or healing commanders. A null selection clears
    /// the choice without redrawing.
    /// </summary>
    private void SelectedChanged(CommanderData commanderData)
    {
        if (commanderData == null)
        {
            _idleCommanderSelected = null;
            return;
        }

        if (commanderData.Commander.State != CommanderState.IDLE)
        {
            _idleCommanderSelected = null;
        }
        else
        {
            _idleCommanderSelected = commanderData;
        }

        if (_currentData != null)
        {
            UpdateDefendingCommanders(_currentData);
        }
    }

    /// <summary>
    /// Reacts to a direct pick in the bar: only an idle commander that is neither healing nor
    /// injured is kept, and the feedback label is cleared. Otherwise the label explains why the
    /// pick can't be used.
    /// </summary>
    private void CommanderSelected(CommanderData commanderData)
    {
        if (commanderData == null)
        {
            _idleCommanderSelected = null;
            return;
        }

        if (commanderData.Commander.State == CommanderState.IDLE && !commanderData.Commander.IsHealing && !commanderData.Commander.IsInjured)
        {
            _idleCommanderSelected = commanderData;
            _commanderFeedbackLabel.text = string.Empty;
        }
        else
        {
            _idleCommanderSelected = null;
            // An injured commander that is idle or defending gets the injured text; any other
            // case, including a healing idle commander, gets the unavailable text.
            if ((commanderData.Commander.State == CommanderState.DEFENDING || commanderData.Commander.State == CommanderState.IDLE) && commanderData.Commander.IsInjured)
            {
                _commanderFeedbackLabel.text = L10NUtils.Localize("cannot_attack_injured");
            }
            else
            {
                _commanderFeedbackLabel.text = L10NUtils.Localize("cannot_attack_unavailable");
            }

        }

        if (_currentData != null)
        {
            UpdateDefendingCommanders(_currentData);
        }
    }

    #region IUIManaged

    public void InitUI(params object[] args)
    {
        // Clears the selection, the feedback text and the slot visuals before new data arrives.
        ResetUI();

        // Any existing mediator is removed first, and a new one is created only if _mediator is
        // null afterwards.
        if (_mediator != null)
        {
            RemoveMediator();
        }

        if (_mediator == null)
        {
            _mediator = new DefensesScreenMediator(this);
            UpdateInterval = 1f;
        }

        // The bar comes from the state manager's scene components under "MapCommanderBar"; the
        // cast throws if that entry is another type.
        _commandersRow = (HudCommandersBar)_stateManager.SceneComponents["MapCommanderBar"];
        _commandersRow.ClearSelectedCommander();
        // HideUI repeats these two calls with true.
        _commandersRow.SuscribeCommanderSelect(CommanderSelected, false);
        _commandersRow.SubscribeSelectedCommanderChange(SelectedChanged, false);
        _commandersRow.SelectValidDefenseCommander();
    }

    private void ResetUI()
    {
        _idleCommanderSelected = null;
        _commanderFeedbackLabel.text = L10NUtils.Localize("attack_screen_select_commander");
        if (_statusButtons != null)
        {
            foreach (CommanderStateView statusBtn in _statusButtons)
            {
                statusBtn.ShowNoButton();
                statusBtn.ShowEmptySlotState();
            }
        }
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        // Starting from the tween's from-scale keeps the show animation from jumping out of the
        // current scale.
        gameObject.transform.localScale = GetComponent<TweenScale>().from;
        // Rebinds the state manager's callback as the tween group's finish delegate with the same
        // target and method. Assigning with = drops handlers from earlier shows, so the secondary
        // callback is added fresh each time.
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        if (SecondaryShowCallback != null)
        {
            _showHideGroup.onFinished += SecondaryShowCallback;
        }
        _showHideGroup.Play(true);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        if (SecondaryHideCallback != null)
        {
            _showHideGroup.onFinished += SecondaryHideCallback;
        }
        _showHideGroup.Play(false);

        // The mediator is removed as soon as hiding starts, not when the tweens finish.
        RemoveMediator();

        if (_commandersRow != null)
        {
            // These undo the subscriptions made in InitUI and clear the bar's selection on the way
            // out.
            _commandersRow.SuscribeCommanderSelect(CommanderSelected, true);
            _commandersRow.SubscribeSelectedCommanderChange(SelectedChanged, true);
            _commandersRow.ClearSelectedCommander();
        }
    }
    #endregion

}
