/*
 * Shows a grid of commander status buttons that grows by one button per commander as model updates
 * arrive. A mediator created in InitWidgetMediator feeds UpdateCommanderFromModel, which finds or
 * creates the commander's button, notifies change subscribers and then sets the button's locked,
 * unrostered or data display. Clicks, creation of the first button and SelectDefaultCommander
 * clear the other buttons before selecting one, and they report the choice through the select
 * callback. Updates are ignored while the component is disabled, which is tracked through OnEnable
 * and OnDisable.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Belvevik.Kotr.View.Shared.Mediators;
using static Belvevik.Kotr.Model.CommanderSpec;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility;

public class CommandersGrid : MediatedUi, IMediatedWidget
{
    #region Constants

    public static int COMMANDERS_SIZE = 8;

    #endregion

    #region Delegates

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

    #region Variables - Serializable

    /// <summary>
    /// Parent for the created buttons. It must carry a UIGrid, which is told to re-layout after
    /// each new button.
    /// </summary>
    [SerializeField]
    private Transform _buttonHolder;

    /// <summary>
    /// Buttons are kept in creation order, so index 0 belongs to the first commander that arrived,
    /// and lookups by commander id scan this list.
    /// </summary>
    [SerializeField]
    private List<StatusButton> _commandersArr = new List<StatusButton>();

    #endregion

    #region Variables - Private

    private CommanderChangeHandler _onCommanderChange;

    private OnCommanderSelect _onCommanderSelect;

    private OnCommanderAdd _onCommanderAdd;

    private OnCommanderRemove _onCommanderRemove;

    /// <summary>
    /// Mirrors whether the component is active, so model updates that arrive while it is hidden are
    /// dropped instead of creating buttons.
    /// </summary>
    private bool _enabled = false;

    #endregion

    #region Functions - Public

    #region Functions - Public - SelectDefaultCommander

    /// <summary>
    /// Needs at least one button because index 0 is read directly, and an empty list throws. The
    /// callback receives the first commander that CommanderService returns for Platform.IOS.
    /// </summary>
    public void SelectDefaultCommander()
    {
        foreach (StatusButton s in _commandersArr)
        {
            s.Selected = false;
        }

        _commandersArr[0].Selected = true;

        if(_onCommanderSelect != null)
        {
            _onCommanderSelect(CommanderService.GetAllCommanders(Platform.IOS)[0]);
        }
    }

    #endregion

    #region Functions - Public - OnClick

    /// <summary>
    /// Click handler added to every button made in CreateOrGetCommander. The clicked GameObject
    /// must also carry a CommanderStateView.
    /// </summary>
    private void StatusButtonClicked(GameObject go)
    {
        Logger.LogUi(LogLevel.INFO, "Big commander GRID button clicked");

        CommanderStateView commanderStateView = go.GetComponent<CommanderStateView>();

        // Clear every button first so only the clicked one stays selected.
        foreach (StatusButton s in _commandersArr)
        {
            s.Selected = false;
        }

        commanderStateView.GetComponent<StatusButton>().Selected = true;

        // only trigger _onCommanderSelect if the widget is in a GridView state
        if (_onCommanderSelect != null && commanderStateView.ViewState == CommanderStateView.State.GridView)
        {
            _onCommanderSelect(CommanderService.GetCommander(commanderStateView.CommanderId));
        }
    }

    #endregion    

    #region Functions - Public - SubscribeCommanderChange

    /// <summary>
    /// Removing before adding keeps the same handler from being registered twice when subscribe is
    /// called repeatedly. The other subscribe methods here use the same pattern.
    /// </summary>
    public void SubscribeCommandersChange(CommanderChangeHandler callback)
    {
        _onCommanderChange -= callback;
        _onCommanderChange += callback;
    }

    #endregion

    #region Functions - Public - SubscribeCommanderSelect

    public void SubscribeCommanderSelect(OnCommanderSelect callback)
    {
        _onCommanderSelect -= callback;
        _onCommanderSelect += callback;
    }

    #endregion

    #region Functions - Public - SubscribeCommanderAdd

    public void SubscribeCommanderAdd(OnCommanderAdd callback)
    {
        _onCommanderAdd -= callback;
        _onCommanderAdd += callback;
    }

    #endregion

    #region Functions - Public - SubscribeCommanderRemove

    public void SubscribeCommanderRemove(OnCommanderRemove callback)
    {
        _onCommanderRemove -= callback;
        _onCommanderRemove += callback;
    }

    #endregion

    #region Functions - Widget Mediator initializations

    public void InitWidgetMediator()
    {
        // The mediator drives UpdateCommanderFromModel, and an UpdateInterval of 1.0 is ten times
        // longer than the 0.1 used by CommandersRow.
        _mediator = new CommandersGridMediator(this);
        UpdateInterval = 1.0f;
    }

    public void DestroyWidgetMediator()
    {
        RemoveMediator();
    }

    #endregion
    #endregion    

    #region Functions - Private

    #region Functions - Private - CreateOrGetCommander

    private CommanderStateView CreateOrGetCommander(CommanderData commander)
    {
        // Linear search by commander id. A button already bound to the same id is reused, so a
        // commander gets a new button only when no bound view matches.
        for (int i = 0; i < _commandersArr.Count; i++)
        {
            StatusButton statusButton = _commandersArr[i];
            CommanderStateView stateView = statusButton.GetComponent<CommanderStateView>();
            if (stateView.CommanderId == commander.Id)
            {
                return stateView;
            }
        }

        // No button exists yet for this commander, so one is instantiated under the holder with
        // its position and scale reset, leaving the UIGrid in control of its layout.
        StatusButton instance = Utilities.InstantiatePrefab("CommanderStatusButton").GetComponent<StatusButton>();
        instance.transform.parent = _buttonHolder;
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = Vector3.one;
        instance.onClick += StatusButtonClicked;
        CommanderStateView commanderState = instance.GetComponent<CommanderStateView>();
        commanderState.SetState(CommanderStateView.State.GridView);
        commanderState.SetCommanderData(commander);
        commanderState.ShowNoButton();
        // This is evaluated before the Add below, so only the very first button created starts
        // selected. For example, the third commander's button sees a count of 2 and starts
        // unselected.
        instance.Selected = (_commandersArr.Count == 0 ? true : false);

        if(_onCommanderSelect != null && instance.Selected)
        {
            _onCommanderSelect(commander);
        }

        // Mark the grid for repositioning so the new button is laid out with the others.
        _buttonHolder.GetComponent<UIGrid>().repositionNow = true;
        _commandersArr.Add(instance);
        return commanderState;
    }

    #endregion
    #endregion

    #region Functions - Unity-specific
    #region Functions - Unity-specific - OnEnable

    private void OnEnable()
    {
        _enabled = true;
    }

    #endregion

    #region Functions - Unity-specific - OnDisable

    private void OnDisable()
    {
        _enabled = false;
    }

    #endregion
    #endregion

    #region Functions - INotificationCenter
    #region Functions - INotificationCenter - UpdateCommanderFromModel

    public void UpdateCommanderFromModel(CommanderData commanderData)
    {
        if (!_enabled)
        {
            return;
        }

        // The button is created if it is missing before the change callback fires, so subscribers
        // run after the grid holds a button for this commander.
        CommanderStateView commanderStateView = this.CreateOrGetCommander(commanderData);
        if (_onCommanderChange != null)
        {
            _onCommanderChange(commanderData);
        }

        // Locked wins over the roster flag, and a locked commander shows the locked state either
        // way. Only unlocked, rostered commanders get their data refreshed here.
        if (commanderData.IsLocked)
        {
            commanderStateView.ShowLockedState();
        }
        else if (!commanderData.IsRostered)
        {
            commanderStateView.ShowRosteredGridState();   
        }
        else
        {
            commanderStateView.SetCommanderData(commanderData);
        }
    }

    #endregion
    #endregion
}
