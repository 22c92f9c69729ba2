using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Events;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.API;
using UnityEngine;

public class HudCommandersBar : MediatedUi, IUIManaged, Belvevik.Shared.UI.API.IMediatedWidget
{

    /// <summary>
    /// Raised from UpdateCommanderFromModel when fresh data arrives for the selected commander.
    /// OnCommanderSelect is raised when the selection itself changes, with null when it is cleared.
    /// </summary>
    public delegate void CommanderChangeHandler(CommanderData commander);
    public delegate void OnCommanderSelect(CommanderData commander);

    private const int TOTAL_SCREEN_SPACE_UNAVAILABLE = 497; //all left/right aligned items e.g. digitron, hub buttons, imperial currency, service buddies etc.
    //this constant should also change if we change the size of the BG
    private const int SPACE_RESERVED_FOR_BUTTONS = 70;

    private const int LHS_PADDING_FOR_HOLDER = 35;

    /// <summary>
    /// One icon plus one spacing is the 84-unit step that UpdateSizesAndPositions subtracts for
    /// each extra commander.
    /// </summary>
    private const int COMMANDER_ICON_WIDTH = 74;
    private const int COMMANDER_ICON_SPACING = 10;

    /// <summary>
    /// Number of status buttons and roster slots the bar handles. CullStatusButtons indexes the
    /// roster up to this count, so the roster must have at least this many entries.
    /// </summary>
    public const int COMMANDERS_SIZE = 6;

    /// <summary>
    /// 494 equals 6 × 74 + 5 × 10, the width of all six icons with their spacing. HandleRightClick
    /// shifts the grid by this value minus the visible width.
    /// </summary>
    private const int COMMANDERS_SCROLLING_WIDTH = 494;

    [SerializeField]
    private HUDCommanderStatusButton[] _commandersArr = new HUDCommanderStatusButton[COMMANDERS_SIZE];

    [SerializeField]
    private UIGrid _grid;

    [SerializeField]
    private Transform _leftHolder;

    [SerializeField]
    private Transform _rightHolder;

    [SerializeField]
    private UIPanel _maskingPanel;

    [SerializeField]
    private UISprite _bgSprite;

    [SerializeField]
    private UIImageButton _leftButton;

    [SerializeField]
    private UIImageButton _rightButton;

    [SerializeField]
    private GameObject _leftCircleHolder;

    [SerializeField]
    private UILabel _leftCircleNumber;

    [SerializeField]
    private GameObject _rightCircleHolder;

    [SerializeField]
    private UILabel _rightCircleNumber;

    [SerializeField]
    private GameObject _statusButtonPrefab;

    [SerializeField]
    private GameObject _commanderActionTabPrefab;

    private OnCommanderSelect _onCommanderSelect = null;
    private CommanderChangeHandler _onSelectedCommanderChange = null;

    /// <summary>
    /// Set by Add and consumed in LateUpdate, so several Adds in one frame cause only one grid
    /// reposition.
    /// </summary>
    private bool _refresh;

    /// <summary>
    /// Starts negative, so no commander with a positive id matches it in UpdateCommanderFromModel
    /// until one is selected.
    /// </summary>
    private int _selectedCommanderId = -4;

    /// <summary>
    /// Counts shown in the left and right overflow circles. UpdateSizesAndPositions computes them
    /// from the rostered count and the number of icons that fit.
    /// </summary>
    private int _lhsCommandersNumber;
    private int _rhsCommandersNumber;

    //the amount of space on screen that hte commanders bar takes, including the left and right buttons
    private int _spaceTakenByCommandersScroller;

    //the total number of commanders rostered by the player
    private int _numCommndersRostered;

    //the number of commanders we can fit in the lhs held
    private int _spaceForNumCommanders;

    private IUIStateManager _stateManager;

    public int SelectedCommanderId { get { return _selectedCommanderId; } }

    //this is required so that we can set the sizes of the commanders bar + position it by super-ceding active screen size, in the defense screen
    public bool OverrideScreenSize { get; set; }

    /// <summary>
    /// When true, the commanders screen opened from this bar is configured as a top-left, animated
    /// panel. Otherwise the state manager's plain InstantiateUI overload is used.
    /// </summary>
    public bool OpenCommandersScreenAsPanel { get; set; }

    #region Subscribers

    /// <summary>
    /// Removing before adding stops a callback from being registered twice when it is subscribed
    /// repeatedly. With unSubscribe true only the removal happens, which leaves the list unchanged
    /// if the callback was never added.
    /// </summary>
    public void SubscribeSelectedCommanderChange(CommanderChangeHandler callback, bool unSubscribe = false) {
        _onSelectedCommanderChange -= callback;
        if(!unSubscribe) {
            _onSelectedCommanderChange += callback;
        }
    }

    /// <summary>
    /// Uses the same remove-then-add pattern as SubscribeSelectedCommanderChange.
    /// </summary>
    public void SuscribeCommanderSelect(OnCommanderSelect callback, bool unSubscribe = false)
    {
        _onCommanderSelect -= callback;

        if (!unSubscribe)
        {            
            _onCommanderSelect += callback;
        }        
    }

	#endregion
        
    protected override void Awoken()
    {
        this._stateManager = ClientSingleton.Instance.UIStateManager;
        UIEventListener.Get(_leftButton.gameObject).onClick += HandleLeftClick;
        UIEventListener.Get(_rightButton.gameObject).onClick += HandleRightClick;
        
        //seed the _commandersArr with status buttons
        for(int i = 0; i < COMMANDERS_SIZE; i++)
        {
            var buttonGo = Instantiate(_statusButtonPrefab) as GameObject;
            _commandersArr[i] = buttonGo.GetComponent<HUDCommanderStatusButton>();

            // The action tab is optional. Without the prefab, each button gets only the bar's own
            // click handler.
            if (_commanderActionTabPrefab != null && _commandersArr[i] != null)
            {
                var commanderActionTabGo = Instantiate(_commanderActionTabPrefab) as GameObject;
                commanderActionTabGo.transform.parent = _commandersArr[i].gameObject.transform;
                commanderActionTabGo.transform.localPosition = new Vector3(40f, 100f, 0f);
                commanderActionTabGo.transform.localScale = Vector3.one;
                var commanderActionTab = commanderActionTabGo.GetComponent<CommanderActionTab>();
				commanderActionTab.ActionCallback += this.PerformCommanderAction;
				commanderActionTab.Index = i;
                // Registered before the bar's own StatusButtonClicked below, so the multicast
                // order runs the tab's handler first on each click.
                _commandersArr[i].EventListener.onClick += commanderActionTab.StatusButtonClicked;
                // Every tab hears every selection change, including null when the selection is
                // cleared.
                this._onCommanderSelect += commanderActionTab.CommanderWasSelected;
                commanderActionTab.Hide();
            }
            
            _commandersArr[i].EventListener.onClick += StatusButtonClicked;
            _commandersArr[i].Selected = false;
            // Add parents the button to the grid and flags a reposition for LateUpdate.
            Add(_commandersArr[i].gameObject);
        }

        // Paired with the removal in OnDestroy, so the static event stops calling this bar once it
        // is destroyed.
        Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate += HandleScreenSizeChange;
    }

    protected override void OnDestroy()
    {
        Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= HandleScreenSizeChange;
        base.OnDestroy();
    }

    private void Start()
    {
        // The first layout uses the non-retina screen size. Later size changes arrive through
        // HandleScreenSizeChange.
        UpdateSizesAndPositions((int)Belvevik.Shared.Utility.Utilities.GetNonRetinaScreenSize().x, (int)Belvevik.Shared.Utility.Utilities.GetNonRetinaScreenSize().y);

        //weird bug where when press the hub button and return, this widget is not getting `init` called. 
        if (_mediator == null) {
            InitWidgetMediator();
        }
    }

    /// <summary>
    /// Instead of waiting for the next Update() cycle to refresh the grid (which results in the first frame where it hasn't been refreshed to be visible)
    /// we refresh in LateUpdate which is just before rendering, thus it take place before the end of the same frame and is not visible
    /// Cheers to http://answers.unity3d.com/questions/675623/gui-display-when-showing-panel-ugui.html
    /// for the idea
    /// </summary>
    private void LateUpdate() {
        if(_refresh) {
            _refresh = false;
            _grid.repositionNow = true;
            _grid.Reposition();
        }
    }
        
    /// <summary>
    /// Setting the grid to exactly Vector3.zero is how CullStatusButtons tells the left view apart
    /// from the right one. The left circle is hidden, and the right circle shows only when
    /// commanders overflow to the right.
    /// </summary>
    private void HandleLeftClick(GameObject go) {

        //disable the left arrow
        _leftButton.gameObject.SetActive(false);

        //show the right arrow
        _rightButton.gameObject.SetActive(true);

        //move the grid transform to the left
        _grid.transform.localPosition = Vector3.zero;

        //disable the LHS circle holder
        _leftCircleHolder.SetActive(false);

        _rightCircleHolder.SetActive(_rhsCommandersNumber > 0);

        //cull the commanders
        CullStatusButtons();
    }

    /// <summary>
    /// Any non-zero grid position counts as the right view. Example with five icons visible: the
    /// visible width is 410, so the grid moves to x = -(494 - 410) = -84, one icon plus spacing,
    /// which brings slot 5 into view.
    /// </summary>
    private void HandleRightClick(GameObject go) {

        //enable the left container panel
        _leftButton.gameObject.SetActive(true);

        //disable the right container panel
        _rightButton.gameObject.SetActive(false);

        //move the grid to the right by a full panel
        _grid.transform.localPosition = new Vector3(-(COMMANDERS_SCROLLING_WIDTH - _spaceTakenByCommandersScroller), 0f);

        _leftCircleHolder.SetActive(_lhsCommandersNumber > 0);

        _rightCircleHolder.SetActive(false);

        //cull the commanders
        CullStatusButtons();
    }

    /// <summary>
    /// Slots whose index lies in [visibleStart, visibleEnd) are deactivated. Every other slot is
    /// activated and refreshed from the current roster, with null commander data for unoccupied
    /// slots.
    /// </summary>
    private void CullStatusButtons()
    {        

        // Example with _spaceForNumCommanders at 5: cullingMargin is 1. The left view hides slot 5
        // and shows slots 0 to 4, while the right view hides slot 0 and shows slots 1 to 5.
        var cullingMargin = COMMANDERS_SIZE - _spaceForNumCommanders;

        var visibleStart = 0;
        var visibleEnd = 0;

        //left or middle set
        if(_grid != null && _grid.transform.localPosition == Vector3.zero) {//left
            visibleStart = _spaceForNumCommanders;
            visibleEnd = 6;
        }
        else {//right
            visibleStart = 0;
            visibleEnd = cullingMargin;
        }


        // The roster is read on every call, so refreshed slots reflect it at call time. Indexing
        // assumes at least COMMANDERS_SIZE entries.
        List<CommanderRosterSlot> currentRoster = CommanderService.GetCommanderRoster();
        for (int i = 0; i < COMMANDERS_SIZE; i++)
        {         
            if (_commandersArr[i] != null)
            {
                if (i >= visibleStart && i < visibleEnd)
                {
                    _commandersArr[i].gameObject.SetActive(false);
                }
                else
                {
                    _commandersArr[i].gameObject.SetActive(true);
                    // A slot with an id of 0 or less is refreshed with null data, so only its
                    // empty or locked state is applied.
                    if (currentRoster[i].CommanderId > 0)
                    {
                        UpdateCommanderFromModel(CommanderService.GetCommander(currentRoster[i].CommanderId), currentRoster[i]);
                    }
                    else
                    {
                        UpdateCommanderFromModel(null, currentRoster[i]);
                    }
                }
            }
        }
    }

    public void TriggerDummyScreenChangeEvent() {
    }

    /// <summary>
    /// Both ScreenInfo arguments are ignored and the screen size is read again.
    /// </summary>
    private void HandleScreenSizeChange(ScreenInfo oldScreenInfo, ScreenInfo newScreenInfo) {
        UpdateSizesAndPositions((int)Belvevik.Shared.Utility.Utilities.GetNonRetinaScreenSize().x, (int)Belvevik.Shared.Utility.Utilities.GetNonRetinaScreenSize().y);
    }

    private void UpdateSizesAndPositions(int newScreenWidth, int newScreenHeight) {
        
        // An override width of 2000 leaves 2000 - 497 - 70 - 74 = 1359 for extra icons, which is
        // enough for all six. The right arrow is then hidden and the state manager is not updated.
        if(OverrideScreenSize) {
            newScreenWidth = 2000;
        }
        // FindObjectOfType is called for each dimension and assumes a UIRoot exists in the scene.
        if (newScreenHeight < 540) { // temporary workaround for the ui scaling, like we do for bottom buttons and resource bars
          	newScreenHeight = Mathf.CeilToInt(newScreenHeight * GameObject.FindObjectOfType<UIRoot>().activeScale);
            newScreenWidth = Mathf.CeilToInt(newScreenWidth * GameObject.FindObjectOfType<UIRoot>().activeScale);
        }

        var screenSpaceAvailable = newScreenWidth - TOTAL_SCREEN_SPACE_UNAVAILABLE;

        //-1 commander icon width for the hub buttons
        var screenSpaceForCommanderIcons = screenSpaceAvailable - SPACE_RESERVED_FOR_BUTTONS - COMMANDER_ICON_WIDTH;

        // Starts at 1 because the first icon's width was already subtracted, so even a narrow
        // screen yields one icon. Each further icon costs 84, up to COMMANDERS_SIZE. Example:
        // width 1024 leaves 383, which allows four more steps (remaining 47), so five icons fit.
        var currentNumberOfCommanders = 1;
        while (screenSpaceForCommanderIcons >= (COMMANDER_ICON_WIDTH + COMMANDER_ICON_SPACING) && currentNumberOfCommanders < COMMANDERS_SIZE) {
            screenSpaceForCommanderIcons -= (COMMANDER_ICON_WIDTH + COMMANDER_ICON_SPACING);
            currentNumberOfCommanders++;
        }

        _spaceForNumCommanders = currentNumberOfCommanders;

        //width of statusbuttons and spacing
        //this is the visible size
        _spaceTakenByCommandersScroller = (currentNumberOfCommanders * COMMANDER_ICON_WIDTH) + ((currentNumberOfCommanders - 1) * COMMANDER_ICON_SPACING);
        // Example with five icons: 5 × 74 + 4 × 10 = 410 visible, a background of 70 + 410 = 480,
        // and the right holder below lands at x = 494.
        var backroundWidth = SPACE_RESERVED_FOR_BUTTONS + _spaceTakenByCommandersScroller;

        _bgSprite.width = backroundWidth;

        // The clip is centred at half the visible width (integer division) with a width equal to
        // it, so it spans from the grid origin to the visible edge. The clip's y and height are
        // kept.
        _maskingPanel.clipRange = new Vector4(_spaceTakenByCommandersScroller / 2, _maskingPanel.clipRange.y, _spaceTakenByCommandersScroller, _maskingPanel.clipRange.w);

        if(_grid != null) {
            // Every layout pass returns the bar to its left view.
            _grid.transform.localPosition = Vector3.zero;
        }
        // Culled after the reset, so the slots shown are the left view's.
        CullStatusButtons();

        _leftButton.gameObject.SetActive(false);

        // The right arrow appears only when fewer than all six icons fit.
        _rightButton.gameObject.SetActive(currentNumberOfCommanders < COMMANDERS_SIZE);

        //recalculate commanders number to display based on overflow
        if (_numCommndersRostered > currentNumberOfCommanders)
        {
            // Example: six rostered with five fitting gives 1 on the right and min(6, 1) = 1 on
            // the left. Three rostered with five fitting takes the next branch, giving 0 on the
            // right and min(3, 1) = 1 on the left.
            _rhsCommandersNumber = _numCommndersRostered - currentNumberOfCommanders;
            _lhsCommandersNumber = Math.Min(_numCommndersRostered, COMMANDERS_SIZE - currentNumberOfCommanders);
        }
        else if (currentNumberOfCommanders < 8)
        {
            _rhsCommandersNumber = 0;
            _lhsCommandersNumber = Math.Min(_numCommndersRostered, COMMANDERS_SIZE - currentNumberOfCommanders);
        }
        else
        {
            _rhsCommandersNumber = 0;
            _lhsCommandersNumber = 0;
        }

        _leftCircleNumber.text = _lhsCommandersNumber.LocalizeNumber();
        _rightCircleNumber.text = _rhsCommandersNumber.LocalizeNumber();
        _leftCircleHolder.SetActive(false); //number is still numerically accurate, but this is a visuial fix so who cares?

        _rightCircleHolder.SetActive(_rhsCommandersNumber > 0);

        //set the position of the right hand side holders
        _rightHolder.transform.localPosition = new Vector2(backroundWidth + 14, 0);
        
        if (!OverrideScreenSize){
            // Reports the bar's x position, the background width, a fixed 200 and the screen size
            // to the state manager.
            this._stateManager.UpdateCommandersBarDetails((int)this.transform.localPosition.x, backroundWidth, 200, newScreenWidth, newScreenHeight);
        }
    }

    /// <summary>
    /// With a slot, this updates the button at slot.Index. Without one, it clears the first
    /// matching button instead. The selected-change callback fires first whenever data for the
    /// selected commander arrives.
    /// </summary>
    public void UpdateCommanderFromModel(CommanderData commanderData, CommanderRosterSlot slot)
    {
        if(_onSelectedCommanderChange != null && commanderData != null && commanderData.Id == _selectedCommanderId) {
            _onSelectedCommanderChange(commanderData);
        }

        if(slot == null)//this is for targeting menu
        {
            for (int i = 0; i < COMMANDERS_SIZE; i++)
            {
                if (_commandersArr[i] != null)
                {
                    // A null commanderData clears the first non-null button. Otherwise the first
                    // button already showing that non-zero id is cleared, and the method returns
                    // after that first clear.
                    if(commanderData == null || (_commandersArr[i].CommanderId == commanderData.Id && _commandersArr[i].CommanderId != 0))
                    {
                        _commandersArr[i].SetCommanderData(null, false);
                        return;
                    }
                }
            }
        }
        else
        {
            if (_commandersArr[slot.Index] != null)
            {

                var comActTab = _commandersArr[slot.Index].GetComponentInChildren<CommanderActionTab>();
                
                // An empty, unlocked slot clears the button, and a locked slot shows the locked
                // state with no data. Only an occupied, unlocked slot passes commander data to the
                // button and its action tab.
                if (slot.IsEmpty && !slot.IsLocked)
                {
                    _commandersArr[slot.Index].SetCommanderData(null, false);
                }
                else if (slot.IsLocked)
                {
                    _commandersArr[slot.Index].SetCommanderData(null, true);
                }
                else
                {
                    _commandersArr[slot.Index].SetCommanderData(commanderData, false);
                    if (comActTab != null)
                    {
                        // The tab's DefenseScreenOpen is set from OverrideScreenSize before the
                        // tab receives the data.
                        comActTab.DefenseScreenOpen = OverrideScreenSize;
                        comActTab.SetCommanderData(commanderData, false);
                    }
                }
            }
        }
    }
       
    //passes callback for single button Action
    private void StatusButtonClicked(GameObject go)
    {
        // Clicking a filled button selects it alone and announces its commander. Clicking an empty
        // or locked one clears every selection, announces null and leaves _selectedCommanderId
        // unchanged.
        var setCommander = go.GetComponent<HUDCommanderStatusButton>();
        if(setCommander.CommanderId > 0) { 
            setCommander.Selected = true;
            for (int i = 0; i < _commandersArr.Length; i++)
            {
                if (_commandersArr[i] != setCommander)
                {
                    _commandersArr[i].Selected = false;
                }
            }
            _selectedCommanderId = setCommander.CommanderId;

            if (_onCommanderSelect != null)
            {
                _onCommanderSelect.Invoke(CommanderService.GetCommander(_selectedCommanderId));
            }
        }
        else {
            if(_onCommanderSelect != null) {
                _onCommanderSelect.Invoke(null);
            }
            for (int i = 0; i < _commandersArr.Length; i++)
            {
                _commandersArr[i].Selected = false;
            }
            if(!setCommander.IsLocked) { //this is not open when playing the intro
                ControllerData data = null;
                // As a panel, the screen reuses the state manager's default controller data when
                // one exists, or creates new data otherwise. It is then anchored top-left,
                // animated and typed as a panel.
                if(OpenCommandersScreenAsPanel) {
                    data = _stateManager.GetDefaultControllerData("CommandersScreen");
                    if(data == null) {
                        data = new ControllerData("CommandersScreen");
                    }
                    data.Anchor = SceneAnchor.TOP_LEFT;
                    data.Animated = true;
                    data.TypeOfUI = UITypes.PANEL;
                }
                // Opens in ROSTER mode with commanderIdToShow 0, unlike the ARMY_MANAGEMENT
                // opening in PerformCommanderAction.
                CommanderScreenArgs args = new CommanderScreenArgs() { commanderIdToShow = 0, mode = CommandersScreen.ScreenMode.ROSTER };

                GameObject commanderScreen = null;
                if(OpenCommandersScreenAsPanel) {
                    commanderScreen = _stateManager.InstantiateUI("CommandersScreen", data, args);
                } else {
                    commanderScreen = _stateManager.InstantiateUI("CommandersScreen", args);
                }

                ClientSingleton.Instance.UIStateManager.ShowUI(commanderScreen);
            }
        }
    }

    /// <summary>
    /// Marks the button showing commanderId as selected, stores the id and fires the select
    /// callback, while every other button is deselected. If no button shows the id, all buttons are
    /// deselected, nothing fires and the stored id is kept.
    /// </summary>
    public void SelectCommander(int commanderId)
    {
        for (int i = 0; i < COMMANDERS_SIZE; i++)
        {
            if (_commandersArr[i] == null)
            {// sometimes, commanders data is sent multiple times and therefore does not discern the array, should guard against it
                // Stopping here leaves the Selected flags of any later buttons untouched.
                break;
            }
            if (_commandersArr[i].CommanderId > 0)
            {
                if (_commandersArr[i].CommanderId == commanderId)
                {
                    _selectedCommanderId = commanderId;
                    _commandersArr[i].Selected = true;

                    if (_onCommanderSelect != null)
                    {
                        _onCommanderSelect.Invoke(CommanderService.GetCommander(commanderId));
                    }
                }
                else
                {
                    _commandersArr[i].Selected = false;
                }
            }
            else
            {
                _commandersArr[i].Selected = false;
            }
        }
    }

    /// <summary>
    /// Prefers the first occupied roster slot whose commander is idle, not healing and not injured.
    /// Failing that, it falls back to the first occupied slot. It returns false only when no slot
    /// holds a commander.
    /// </summary>
    public bool SelectValidDefenseCommander()
    {
        // Holds the CommanderId of the first occupied slot, which is what SelectCommander takes.
        int firstCommanderIndex = -1;
        foreach (var commander in CommanderService.GetCommanderRoster())
        {
            if (!commander.IsEmpty && commander.CommanderId > 0) 
            {
                if (firstCommanderIndex == -1)
                {
                    firstCommanderIndex = commander.CommanderId;
                }

                var commanderData = CommanderService.GetCommander(commander.CommanderId);
                if (commanderData.Commander.State == CommanderState.IDLE &&
                    !commanderData.Commander.IsHealing &&
                    !commanderData.Commander.IsInjured)
                {
                    SelectCommander(commander.CommanderId);
                    return true;
                }
            }
        }

        if (firstCommanderIndex > -1)
        {
            SelectCommander(firstCommanderIndex);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Picks the first attack-capable commander that is not returning. A returning one is used only
    /// when no other attack-capable commander exists. Example: A returning and B idle, both able to
    /// attack, selects B, while A alone selects A.
    /// </summary>
    public bool SelectValidAttackCommander()
    {
        int firstCommanderIndex = -1;
        foreach (var commander in CommanderService.GetCommanderRoster())
        {
            if (!commander.IsEmpty && commander.CommanderId > 0)
            {

                var commanderData = CommanderService.GetCommander(commander.CommanderId);
                if (commanderData.CanAttack)
                {
                    if (commanderData.Commander.State == CommanderState.RETURNING)
                    {
                        if (firstCommanderIndex == -1)
                        {
                            firstCommanderIndex = commander.CommanderId;
                        }
                    }
                    else
                    {
                        SelectCommander(commander.CommanderId);
                        return true;
                    }
                }
            }
        }

        if (firstCommanderIndex > -1)
        {
            SelectCommander(firstCommanderIndex);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Delegates to the mediator, and reports false while no mediator exists.
    /// </summary>
    public bool HaveCommandersAwayFromKingdom()
    {
        if (_mediator != null)
        {
            return ((HudCommandersBarMediator)_mediator).HaveCommandersAwayFromKingdom();
        }
        return false;
    }

    /// <summary>
    /// True if any roster slot holds a commander id above zero, whatever that commander's state.
    /// </summary>
    public bool HasActiveCommanders()
    {
        foreach (var commander in CommanderService.GetCommanderRoster())
        {
            if (commander.CommanderId > 0) 
            {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Receives actions from every action tab. Recall and GoldAction play a move sound and go to
	/// the mediator only when a mediator exists. The other actions open screens, move the map, or
	/// ask the mediator to remove the commander from defence.
	/// </summary>
	private void PerformCommanderAction(CommanderActionButton.CommanderActions action, int rosterIndex, int commanderId)
	{
		if (action == CommanderActionButton.CommanderActions.Recall || action == CommanderActionButton.CommanderActions.GoldAction)
		{
            if (_mediator != null)
            {
                ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/Army_Move", typeof(AudioClip)) as AudioClip);
                ((HudCommandersBarMediator)_mediator).PerformCommanderAction(action, rosterIndex, commanderId);
            }
        }
        else if (action == CommanderActionButton.CommanderActions.ShowInCommandersScreen)
        {
            ControllerData data = null;
            if (OpenCommandersScreenAsPanel)
            {
                data = _stateManager.GetDefaultControllerData("CommandersScreen");
                if (data == null)
                {
                    data = new ControllerData("CommandersScreen");
                }
                data.Anchor = SceneAnchor.TOP_LEFT;
                data.Animated = true;
                data.TypeOfUI = UITypes.PANEL;
            }

            CommanderScreenArgs args = new CommanderScreenArgs() { commanderIdToShow = commanderId, mode = CommandersScreen.ScreenMode.ARMY_MANAGEMENT };
            
            GameObject commanderScreen = null;
            if (OpenCommandersScreenAsPanel)
            {
                commanderScreen = _stateManager.InstantiateUI("CommandersScreen", data, args);
            }
            else
            {
                commanderScreen = _stateManager.InstantiateUI("CommandersScreen", args);
            }

            ClientSingleton.Instance.UIStateManager.ShowUI(commanderScreen);
            
        }
        else if (action == CommanderActionButton.CommanderActions.RemoveFromDefenses)
		{
            ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/Army_Move", typeof(AudioClip)) as AudioClip);
            ((HudCommandersBarMediator)_mediator).RemoveFromDefense(commanderId);
        }
        else if (action == CommanderActionButton.CommanderActions.ShowDefencesScreen)
        {

            var defensesScreen = _stateManager.InstantiateUI("DefensesScreen");
            ClientSingleton.Instance.UIStateManager.ShowUI(defensesScreen);
        }
        else if (action == CommanderActionButton.CommanderActions.ViewOnMap)
		{
		    // A gathering commander is shown at its resource tile, or at the last point of its
		    // deployment path when it has no tile. An attacking commander is shown at its path's
		    // last point, and any other state is tracked along its path.
		    var targetCommander = (_mediator as HudCommandersBarMediator).GetCommander(commanderId);
		    if(targetCommander != null) {
		        var state = targetCommander.Commander.State;
		        if(state == CommanderState.GATHERING) {
		            if(targetCommander.ResourceTile != null) {
                        ClientSingleton.ShowMapPoint(targetCommander.ResourceTile.Point);
		            }
		            else {
		                var currentPoint = targetCommander.Commander.DeploymentData.Path.Points.Last();
		                ClientSingleton.ShowMapPoint(currentPoint);
		            }
		        }
		        else if(state == CommanderState.ATTACKING) {
                    var currentPoint = targetCommander.Commander.DeploymentData.Path.Points.Last();
		            ClientSingleton.ShowMapPoint(currentPoint);
		        }
		        else {
		            // The tracking key joins the id and the state's enum name, so commander 12 in
		            // RETURNING gives "12_RETURNING".
		            ClientSingleton.TrackOnPath(commanderId + "_" + state.ToString(), targetCommander.Commander.NearestTravelingPoint());
		        }
		    }
        }
	}

    /// <summary>
    /// Deselects every button and announces null, but leaves _selectedCommanderId at its last
    /// value.
    /// </summary>
    public void ClearSelectedCommander()
    {
        for (int i = 0; i < _commandersArr.Length; i++)
        {
            _commandersArr[i].Selected = false;
        }
        if (_onCommanderSelect != null)
        {
            _onCommanderSelect.Invoke(null);
        }
    }

    #region Implementation of IMediatedWidget
    public void InitWidgetMediator()
    {
        // Replaces any current mediator; Start calls this only when none exists.
        _mediator = new HudCommandersBarMediator(this);
        UpdateInterval = .1f;
    }

    public void DestroyWidgetMediator()
    {
        RemoveMediator();
    }
    #endregion

    public void EnableArrowButtons(bool enable) {
    }

    public void SetGridWidth(float width, Vector2 offset, bool showBackground, Vector2 backgroundSize) {
    }
    
    /// <summary>
    /// Parents the button to the grid at the origin with unit scale. The grid layout itself is
    /// deferred to LateUpdate through _refresh.
    /// </summary>
    public void Add(GameObject button)
    {
        button.transform.parent = _grid.transform;
        button.transform.localPosition = Vector3.zero;
        button.transform.localScale = Vector3.one;
        _refresh = true;
    }

    /// <summary>
    /// Each call recomputes the whole layout, which also resets the bar to its left view.
    /// </summary>
    public void SetNumCommandersRostered(int rosteredCommanders)
    {
        _numCommndersRostered = rosteredCommanders;
        UpdateSizesAndPositions((int)Belvevik.Shared.Utility.Utilities.GetNonRetinaScreenSize().x, (int)Belvevik.Shared.Utility.Utilities.GetNonRetinaScreenSize().y);
    }

    /// <summary>
    /// Returns the bar's own array rather than a copy, so changes made by callers affect the bar.
    /// </summary>
    public HUDCommanderStatusButton[] GetCommanderButtons() {
        return _commandersArr;
    }

    #region Implementation of IUIManaged

    public void InitUI(params object[] args)
    {
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
    }

    public void HideUI(OnAnimationCompleted callback)
    {
    }
    #endregion
}
