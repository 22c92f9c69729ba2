/*
 * Shows one commander at a time from the list given to Setup, with arrows to step through it, a
 * cross-fade between commanders, and a tap that opens the commanders screen for the commander
 * shown. OnEnable resets the index to -1, so the first Setup after each enable picks the starting
 * commander; later Setup calls keep the current position. Arrow clicks go through
 * ChangeSelectedCommander, which starts a coroutine. The coroutine fades the bust out, swaps the
 * displayed data, raises OnValueChangedCallback, then fades back in. Setup must run before any
 * arrow click or tap, since both read _data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using UnityEngine;

public class CommanderSelection : MonoBehaviour 
{
    [SerializeField] private UISprite _commanderImage;
    [SerializeField] private UILabel _commanderNameLabel;
    [SerializeField] private UILabel _commanderLevelLabel;
    [SerializeField] private UILabel _armySizeLabel;
    [SerializeField] private UILabel _leftArrowCounter;
    [SerializeField] private UILabel _rightArrowCounter;
    [SerializeField] private UIEventListener _leftArrowButton;
    [SerializeField] private UIEventListener _rightArrowButton;
    [SerializeField] private UIEventListener _clickWidget;
    [SerializeField] private PrefabInstantiator _strongVsWidget;

    private List<CommanderData> _data;
    private StrongVsWidget _strongVs;
    private UIAtlas _commanderAtlas;
    /// <summary>
    /// Index into _data of the commander shown; -1 means Setup has not yet chosen one since the
    /// last enable.
    /// </summary>
    private int _commanderIndex = -1;
    /// <summary>
    /// Blocks a second fade from starting while one is running; the coroutine clears it when it
    /// finishes.
    /// </summary>
    private bool _animatingToNewCommander;
    private IUIStateManager _stateManager;

    public CommanderSelectionWidgetValueChanged OnValueChangedCallback;
    public delegate void CommanderSelectionWidgetValueChanged(int commanderId);

    void Awake()
    {
        _stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;
        _commanderAtlas = (Belvevik.Kotr.Services.ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_busts_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
        _commanderImage.atlas = _commanderAtlas;
        _strongVs = _strongVsWidget.InstantiatePrefab<StrongVsWidget>();
        _leftArrowButton.onClick += OnLeftArrowClick;
        _rightArrowButton.onClick += OnRightArrowClick;
        _clickWidget.onClick += ClickCommander;
    }

    void ClickCommander(GameObject go)
    {
        // A tap before Setup has chosen a commander, or while the list is empty, opens nothing.
        if (_commanderIndex > -1 && _commanderIndex < _data.Count)
        {
            // Reuses any registered default controller data for the commanders screen, or creates
            // one if none exists, then forces it to a centred, animated exclusive panel.
            ControllerData oldData = _stateManager.GetDefaultControllerData ("CommandersScreen");
            if (oldData == null)
            {
                oldData = new ControllerData ("CommandersScreen");
            }
            oldData.Anchor = SceneAnchor.CENTER;
            oldData.Animated = true;
            oldData.TypeOfUI = UITypes.EXCLUSIVE_PANEL;
            CommanderScreenArgs args = new CommanderScreenArgs ();
            args.commanderIdToShow = _data [_commanderIndex].Id;
            args.mode = CommandersScreen.ScreenMode.ARMY_MANAGEMENT;
            GameObject commanderScreen = _stateManager.InstantiateUI ("CommandersScreen", oldData, new object[] {args});
            _stateManager.ShowUI (commanderScreen);
        }
    }

    void OnEnable()
    {
        // Unity stops this object's coroutines when it is disabled, so a fade cut off midway never
        // clears the flag or restores alpha; both are reset here.
        _commanderIndex = -1;
        _animatingToNewCommander = false;
        _commanderImage.alpha = 1.0f;
    }
    
    void OnLeftArrowClick(GameObject go)
    {
        ChangeSelectedCommander(_commanderIndex - 1);
    }

    void OnRightArrowClick(GameObject go)
    {
        ChangeSelectedCommander(_commanderIndex + 1);
    }

    void ChangeSelectedCommander(int newIndex)
    {
        // Clicks that arrive during a fade are dropped, not queued.
        if (!_animatingToNewCommander)
        {
            _animatingToNewCommander = true;
            // Clamping keeps the index inside the list; e.g. with 4 commanders, a right click at
            // index 3 gives 4, which is clamped back to 3.
            _commanderIndex = Mathf.Clamp(newIndex, 0, _data.Count - 1);
            StartCoroutine(AnimateToNewCommander(_data[_commanderIndex]));
        }
    }

    IEnumerator AnimateToNewCommander(CommanderData commanderData)
    {
        // At 7 alpha units per second, a full fade out from 1 takes about 0.14 s, and the fade in
        // takes the same.
        float fadespeed = 7.0f;

        while (_commanderImage.alpha > 0.0f)
        {
            _commanderImage.alpha = Mathf.Max(_commanderImage.alpha - Time.deltaTime*fadespeed, 0.0f);
            yield return null;
        }

        // The data is swapped while the bust is fully transparent, so the old and new images never
        // show together.
        SetCommanderData(commanderData);
        if (OnValueChangedCallback != null)
        {
            OnValueChangedCallback(commanderData.Id);
        }

        while (_commanderImage.alpha < 1.0f)
        {
            _commanderImage.alpha = Mathf.Min(_commanderImage.alpha + Time.deltaTime*fadespeed, 1.0f);
            yield return null;
        }

        _animatingToNewCommander = false;
    }

    void SetCommanderData(CommanderData commanderData)
    {
        string bustName = "commander_bust_" + commanderData.Id;
        _commanderImage.spriteName = bustName;
        _commanderNameLabel.text = ("commander_name_CMD_" + commanderData.Id).Localize();
        _commanderLevelLabel.text = commanderData.Level.Id.ToString();
        _armySizeLabel.text = string.Format("scouting_army_size".Localize(), commanderData.CommanderStats.ArmyPointsUsed.LocalizeNumber());
        _strongVs.SetCommanderData(commanderData);
        
        // Each arrow is shown only when there are commanders on its side, and its counter gives
        // how many; e.g. 5 commanders at index 1 give left "1" and right "3".
        _leftArrowButton.gameObject.SetActive(_commanderIndex > 0);
        _rightArrowButton.gameObject.SetActive(_commanderIndex < _data.Count - 1);
        _leftArrowCounter.text = "" + _commanderIndex;
        _rightArrowCounter.text = "" + (_data.Count - 1 - _commanderIndex);
    }

    /// <summary>
    /// Returns the commanderId to select by defaults. This is the first not in a mission that can run a mission.
    /// </summary>
    /// <returns>-1 if there is no such commander.</returns>
    int GetAvailableAttackCommander()
    {
        // Holds the first attack-capable commander that is already attacking, as a fallback.
        // Example: with [A can attack and is attacking, B cannot attack, C can attack and is
        // idle], the method returns C; without C it returns A.
        int firstInMission = -1;
        foreach (CommanderData commander in _data) 
        {
            if (commander.CanAttack)
            {
                if (commander.Commander.State == CommanderState.ATTACKING)
                {
                    if (firstInMission == -1)
                        firstInMission = commander.Id;
                }
                else
                {
                    return commander.Id;
                }
            }
        }
        if (firstInMission > -1)
            return firstInMission;
        return -1;
    }
    
    // Start commander id is the commander that we'll select, defaults to the first available attack commander
    public void Setup(List<CommanderData> data, int startCommanderId = -1)
    {
        _data = data;
        // With an empty list, nothing is displayed and _commanderIndex keeps its value.
        if (data.Count == 0)
            return;

        if (_commanderIndex == -1)
        {
            _commanderIndex = 0;
            if (startCommanderId == -1)
            {
                startCommanderId = GetAvailableAttackCommander();
            }

            CommanderData commanderToSet = _data[_commanderIndex];
            if (startCommanderId > -1)
            {
                // If the requested id is not in the list, the commander at index 0 is shown.
                CommanderData selectedCommander = _data.Find(obj=>obj.Id == startCommanderId);
                if (selectedCommander != null)
                {
                    commanderToSet = selectedCommander;
                    _commanderIndex = _data.IndexOf(selectedCommander);
                }
            }
            SetCommanderData(commanderToSet);
            // The callback fires on the initial selection but not on the refresh path below.
            if (OnValueChangedCallback != null)
            {
                OnValueChangedCallback(commanderToSet.Id);
            }
        }
        else
        {
            // Refresh path: keeps the current position but clamps it in case the new list is
            // shorter; e.g. index 4 with a 3-item list becomes 2.
            _commanderIndex = Mathf.Clamp(_commanderIndex, 0, _data.Count - 1);
            SetCommanderData(_data [_commanderIndex]);
        }
        
    }
}
