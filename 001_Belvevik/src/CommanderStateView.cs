/*
 * Builds one commander button's display from commander data. SetCommanderData reads a
 * CommanderData and writes the sprite, top and bottom text, progress bar and overlay flags onto
 * the sibling StatusButton. It then hands the lower strip to CommanderBottom through
 * SetBottomInternals. The view state stored by SetState decides whether the Normal or the GridView
 * layout is built, so it has to be set before SetCommanderData runs. The Show* methods overwrite
 * parts of the same two components for locked, empty, rostered or action-button cases, and the
 * button kind they pick is read back through ActionState. Clicks are forwarded to
 * OnSelectedCallback, and a global state-change request turns on a spinner for the matching
 * CommanderId until SetCommanderData or ShowEmptySlotState hides it.
 */
using System;
using UnityEngine;

using Belvevik.Kotr.Model;
using Belvevik.Kotr.Events;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;


/**
 * @brief Status button for commander with states to show one another.
 * Menu state is chosen in editor but different state like out for defense, out of action.
 * should at run time rather than through an onspawn function or a from outside controller.
 */
[RequireComponent(typeof(StatusButton))]
[RequireComponent(typeof(CommanderBottom))]
public class CommanderStateView : MonoBehaviour
{
    ///////////////////////////////////////////////////////////////////////////
    // Enumerations
    ///////////////////////////////////////////////////////////////////////////

    /**
	 * @brief Delegate for when state has been selected. 
	 */
    public delegate void CommanderStatusButtonSelected(CommanderStateView view);

    /**
	 * @brief The current display state of the commander status button.
	 */
    public enum State
    {
        /**
		 * @brief Shows as a text button status, highlightable and top and bottom text showing 
		 * one of the commander states.
		 */
        Normal,

        /**
		 * @brief Shows as just an embosed button with a picture.
		 */
        GridView
    }

    /**
	 * @brief The current state of the button.
	 */
    public enum ButtonState
    {
        /**
		 * @brief No button.
		 */
        NoButton,
        /// <summary>
        /// Each of these values is stored by its matching Show*Button method, which puts a blue
        /// (Remove, Replace) or green (Add, Assign) button into CommanderBottom; ShowNoButton
        /// clears the strip and goes back to NoButton.
        /// </summary>
        Add,
        Replace,
        Remove,
        Assign
    }

    ///////////////////////////////////////////////////////////////////////////
    // INTERNALS
    ///////////////////////////////////////////////////////////////////////////

    /**
	 * @brief Use the small 65x65 thumbnails, otherwise uses 80x80.
	 */
    [SerializeField]
    bool _useSmallImages = false;

    /**
     * @brief A handler for different tutorial states to handle different states and when to progress on.
     */
    [SerializeField]
    BaseTutorialStateHandler _tutorialHandler;
	
	/**
	 * @brief Spinner shown while a state change for the commander is pending.
	 */
    [SerializeField]
    GameObject _spinnerWheel;

	/**
	 * @brief Callback from selecting state.
	 */
    public CommanderStatusButtonSelected OnSelectedCallback;

	/**
	 * @brief Current display state of button/
	 */
    State _state = State.Normal;

	/**
	 * @brief Current state of the commander object.
	 */
    ButtonState _buttonState;

	/**
	 * @brief The status button with image and bottom/top text.
	 */
    StatusButton _statusButton;

	/**
	 * @brief Commander bottom attached to commander status button.
	 */
    CommanderBottom _commanderBottom;


    ///////////////////////////////////////////////////////////////////////////
    // PROPERTIES
    ///////////////////////////////////////////////////////////////////////////

    /**
     * @brief Return current view state of of the commander.
     */
    public State ViewState
    {
        get
        {
            return _state;
        }
    }

    /**
     * @brief The state action button.
     */
    public ButtonState ActionState
    {
        get
        {
            return _buttonState;
        }
    }

    /// <summary>
    /// Starts at -2 until data arrives; SetCommanderData sets it to 0 for null data or to
    /// commander.Id otherwise. It builds the name keys and sprite names and is matched against
    /// incoming state-change requests.
    /// </summary>
    public int CommanderId = -2;

    /// <summary>
    /// Selects the "pve_" name key in GetCommanderName and the single orc portrait in
    /// GetCommanderSpriteName; in this class only SetData changes it.
    /// </summary>
    public bool IsPVECommander = false;

    /// <summary>
    /// Bottom-text color used by the Normal layout for every commander state except HEALING, which
    /// leaves the previous color in place; SetDefaultStatusColor replaces it.
    /// </summary>
    Color _defaultStateColor = Utilities.KOTR_LightGrey_Color;

    ///////////////////////////////////////////////////////////////////////////
    // MONOBEHAVIOURS
    ///////////////////////////////////////////////////////////////////////////

    /**
	 * @brief Setup cached references.
	 */
    void Awake()
    {
        // All setters below work through these two cached references, so they depend on Awake
        // having run on this object first.
        _statusButton = GetComponent<StatusButton>();
        _statusButton.onClick += CommanderSelected;

        _commanderBottom = GetComponent<CommanderBottom>();

        // Static event subscription; OnDestroy removes it so the shared delegate no longer calls
        // into a destroyed view.
        Belvevik.Kotr.Events.Commander.OnCommanderStateChangeRequestedDelegate += OnCommanderStateChangeRequested;
    }

    void OnDestroy()
    {
        Belvevik.Kotr.Events.Commander.OnCommanderStateChangeRequestedDelegate -= OnCommanderStateChangeRequested;
    }
	
	/**
	 * @brief On click of the status button, select the commander.
	 */
    void CommanderSelected(GameObject statusButtonGo)
    {
        // Without a listener the click is ignored.
        if (OnSelectedCallback != null)
        {
            OnSelectedCallback(this);
        }
    }


    //////////////////////////////////////////////////////////////////////
    // PUBLIC INTERFACE
    //////////////////////////////////////////////////////////////////////

    /**
     * @brief Setter for CommanderStateView.State.
     */
    public void SetState(State state)
    {
        // Only stores the value; the button is not redrawn until the next SetCommanderData call.
        _state = state;
    }

    /// <summary>
    /// Builds the key from CommanderId, e.g. id 12 gives "commander_name_CMD_12", or
    /// "pve_commander_name_CMD_12" for a PVE commander, and upper-cases the localized result.
    /// </summary>
    public string GetCommanderName()
    {
        if (!IsPVECommander)
        {
            return L10NUtils.Localize("commander_name_CMD_" + CommanderId).ToUpperDigit();
        }
        return L10NUtils.Localize("pve_commander_name_CMD_" + CommanderId).ToUpperDigit();
    }

    string ShowTime(long time)
    {
        // A time of zero or less yields an empty string, so the status text is blank instead of a
        // localized duration.
        if (time <= 0)
        {
            return string.Empty;
        }
        return L10NUtils.LocalizeTime(time);
    }

    /// <summary>
    /// Sets up what the bottom content of the button is in regards to the state of the commander.
    /// </summary>
    /// <param name="commander"></param>
    void SetBottomInternals(CommanderData commander)
    {
        // The GridView layout never shows a bottom status, whatever the commander is doing.
        if (_state == State.GridView)
        {
            _commanderBottom.state = CommanderBottom.State.Empty;
            return;
        }

        // IsHealing is checked ahead of the switch, so a healing commander shows its healing time
        // whatever State reports.
        if (commander.Commander.IsHealing)
        {
            _commanderBottom.state = CommanderBottom.State.Status;
            _commanderBottom.SetStatusText(ShowTime(commander.Commander.HealingTimeLeft));
            return;
        }

        switch (commander.Commander.State)
        {
            case CommanderState.DEFENDING:
            case CommanderState.IDLE:
                _commanderBottom.state = CommanderBottom.State.Empty;
                break;
            case CommanderState.GATHERING:
			{
                _commanderBottom.state = CommanderBottom.State.Status;
                // The count comes through a callback, which may run after this method returns, so
                // the text can be filled in later than the Status state is set.
                commander.GetResourcesCollected((int collected) =>
                {
                    _commanderBottom.SetStatusText(collected.ToString());
                });
                break;
			}
            case CommanderState.HEALING:
                _commanderBottom.state = CommanderBottom.State.Status;
                _commanderBottom.SetStatusText(ShowTime(commander.Commander.HealingTimeLeft));
                break;
            // All three movement states show the remaining journey time.
            case CommanderState.RETURNING:
            case CommanderState.TRAVELLING:
            case CommanderState.ATTACKING:
                _commanderBottom.state = CommanderBottom.State.Status;
                _commanderBottom.SetStatusText(ShowTime(commander.Commander.JourneyTimeLeft));
                break;
            default:
                _commanderBottom.state = CommanderBottom.State.Empty;
                break;
        }
    }

    /// <summary>
    /// Changes default color for commander status when not related to a commander that isn't selected.
    /// </summary>
    /// <param name="color"></param>
    public void SetDefaultStatusColor(Color color)
    {
        // Takes effect only on the next SetCommanderData call in the Normal layout.
        _defaultStateColor = color;
    }

    public void SetCommanderData(CommanderData commander)
    {
        // Null data only resets CommanderId to 0; the sprite, texts and spinner keep whatever they
        // showed before.
        if (commander == null)
        {
            CommanderId = 0;
            return;
        }

        // The pending-change spinner started by OnCommanderStateChangeRequested is hidden once
        // data for a commander is applied.
        _spinnerWheel.SetActive(false);
        CommanderId = commander.Id;

        // Hookup to tutorial
        _tutorialHandler.FieldName = "tut_commander_button";
        // The handler gets its field name and this commander's id first, and ReadyToRegister is
        // set last, after the other fields are filled in.
        _tutorialHandler.AdditionalInfo = CommanderId;
        _tutorialHandler.Value = null;
        _tutorialHandler.ReadyToRegister = true;

        // The level is written before the locked check, so both branches get it, although the
        // locked branch hides it straight away.
        _commanderBottom.SetLevel(L10NUtils.LocalizeNumber(commander.Level.Id));

        if (commander.IsLocked)
        {
            // Locked commanders use the generic locked image in the size picked by
            // _useSmallImages, with no bottom text, district or level.
            _statusButton.SetImageSprite(_useSmallImages ? "65_thumb_locked" : "80_thumb_locked");

            _statusButton.SetTopText(L10NUtils.Localize("commander_state_locked"));

            _statusButton.SetBottomText(string.Empty);

            _commanderBottom.state = CommanderBottom.State.Empty;

            _commanderBottom.SetDistrictDefending(null);

            _commanderBottom.ShowLevel(false);
        }
        else
        {
            // An id of 0 logs and returns after the level and tutorial setup, so the rest of the
            // previous display stays as it was.
            if (commander.Id == 0)
            {
                Logger.LogUi(LogLevel.INFO, "commander has id 0.");
                return;
            }

            // Setup the normal menu state stuff.
            if (_state == State.GridView)
            {
                // The grid layout shows only name and portrait, clears progress and overlays, and
                // tints rostered commanders light grey while others stay white.
                _statusButton.SetTopText(GetCommanderName());

                _statusButton.SetBottomText(string.Empty);

                _statusButton.SetImageSprite(GetCommanderSpriteName());

                _statusButton.EnableOverlaySprite(false);
                _statusButton.EnableOutOfActionSprite(false);
                _statusButton.Progress = 0.0f;

                
                _commanderBottom.SetDistrictDefending(null);
                _commanderBottom.ShowLevel(true);
                _statusButton.SetImageColor(commander.IsRostered ? Utilities.KOTR_LightGrey_Color : Color.white);
            }
			// Setup the normal state
			else
			{
				_statusButton.SetTopText(GetCommanderName());
				
				_statusButton.SetImageSprite(GetCommanderSpriteName());

                float progress = 0.0f;
				bool showOutOfAction = false;
				
				// This local state is derived rather than copied: an idle injured commander shows
				// as INJURED, and IsHealing overrides everything to HEALING. For example, IDLE
				// with IsInjured and IsHealing both true ends as HEALING.
				CommanderState state = commander.Commander.State;
                _statusButton.EnableOverlaySprite(commander.Commander.IsInjured);

                if (commander.Commander.IsInjured && state == CommanderState.IDLE)
                {
                    state = CommanderState.INJURED;
                }

                if (commander.Commander.IsHealing)
                {
                    state = CommanderState.HEALING;
                }

                // The level is shown only for the derived DEFENDING and IDLE states, so injured or
                // healing commanders hide it.
                if (state == CommanderState.DEFENDING || state == CommanderState.IDLE)
                {
                    _commanderBottom.ShowLevel(true);
                }
                else
                {
                    _commanderBottom.ShowLevel(false);
                }

                if (state == CommanderState.DEFENDING)
                {
                    _commanderBottom.SetDistrictDefending(commander.DefendingDistrict);
                }
                else
                {
                    _commanderBottom.SetDistrictDefending(null);
                }
				
				// SetBottomInternals reads commander.Commander.State again rather than the derived
				// local state, so an injured idle commander still gets an empty bottom strip while
				// its label says INJURED.
				SetBottomInternals(commander);

                // The label key comes from the enum name, e.g. GATHERING gives
                // "commander_states_label_GATHERING".
                _statusButton.SetBottomText(L10NUtils.Localize(string.Format("commander_states_label_{0}", state.ToString())));
				
				// Each state picks its progress source and bar color; the out-of-action sprite is
				// only considered for DEFENDING and INJURED, and only when IsOutOfAction is set.
				switch (state)
				{
					case CommanderState.RETURNING:
                        progress = commander.Commander.JourneyCompletion;
                        _statusButton.SetProgressColor(Utilities.KOTR_Blue_Color);
                        _statusButton.SetBottomTextColor(_defaultStateColor);
						break;
					case CommanderState.DEFENDING:
                        _statusButton.SetBottomTextColor(_defaultStateColor);
                        progress = commander.Commander.InjuredPercentage;
                        _statusButton.SetProgressColor(Utilities.KOTR_Red_Color);
                        _statusButton.SetBottomTextColor(_defaultStateColor);

                        if (commander.Commander.IsOutOfAction)
                        {
							showOutOfAction = true;
						}
						break;
					case CommanderState.GATHERING:
                        _statusButton.SetBottomTextColor(_defaultStateColor);
                        // Progress is set from inside the callback, which also applies it to the
                        // button in case it runs after the Progress assignment at the end of this
                        // method.
                        commander.GetCarryCapacityProgress((float progresss) =>
						{

							progress = progresss;
							_statusButton.Progress = progresss;
						});
                        _statusButton.SetProgressColor(Utilities.KOTR_Green_Color);
                        break;
					case CommanderState.HEALING:
                        progress = commander.Commander.HealingCompletion;
                        _statusButton.SetProgressColor(Utilities.KOTR_Red_Color);
						break;
					case CommanderState.IDLE:
                        _statusButton.SetBottomTextColor(_defaultStateColor);
						break;
					case CommanderState.TRAVELLING:
                        progress = commander.Commander.JourneyCompletion;
                        _statusButton.SetProgressColor(Color.white);
                        _statusButton.SetBottomTextColor(_defaultStateColor);
						break;
					case CommanderState.ATTACKING:
                        progress = commander.Commander.JourneyCompletion;
                        _statusButton.SetProgressColor(Utilities.KOTR_Blue_Color);
                        _statusButton.SetBottomTextColor(_defaultStateColor);
						break;
					case CommanderState.INJURED:
                        progress = commander.Commander.InjuredPercentage;
                        _statusButton.SetProgressColor(Utilities.KOTR_Red_Color);
                        _statusButton.SetBottomTextColor(_defaultStateColor);
						if (commander.Commander.IsOutOfAction)
						{
							showOutOfAction = true;
						}
						break;
				}
				// Written after the switch, so states that set no progress (IDLE, or any state
				// without a case) leave the bar at 0.
				_statusButton.EnableOutOfActionSprite(showOutOfAction);
				_statusButton.Progress = progress;
			}
        } // Not locked
    }

    public void SetCommanderColor(Color color)
    {
        _statusButton.SetImageColor(color);
    }

    public void SetLevel(int level)
    {
        _commanderBottom.SetLevel(L10NUtils.LocalizeNumber(level));
    }

    /// <summary>
    /// Fills the button from loose values instead of CommanderData. When injuredPercentage is zero
    /// or less, neither overlay sprite is changed, so earlier overlay states remain.
    /// </summary>
    public void SetData(int commanderId, float injuredPercentage, bool pveCommander = false)
    {
        CommanderId = commanderId;
        IsPVECommander = pveCommander;

        if (injuredPercentage > 0)
        {

            _statusButton.EnableOverlaySprite(true);

            // Only an exact 1.0 counts as out of action; for example, 0.5 shows the injury overlay
            // and a red bar at 0.5 but no out-of-action sprite.
            _statusButton.EnableOutOfActionSprite(injuredPercentage == 1.0f);
        }

        _statusButton.SetBottomText(string.Empty);

        _commanderBottom.state = CommanderBottom.State.Empty;

        _statusButton.SetTopText(GetCommanderName());

        _statusButton.SetImageSprite(GetCommanderSpriteName());

        _statusButton.SetProgressColor(Utilities.KOTR_Red_Color);

        _statusButton.Progress = injuredPercentage;
    }

    /// <summary>
    /// Each Show*Button call replaces the bottom strip with a button and records its kind, so a
    /// click handler can read ActionState to decide what the press means.
    /// </summary>
    public void ShowRemoveButton()
    {
        _commanderBottom.state = CommanderBottom.State.ButtonBlue;

        _commanderBottom.SetButtonText(L10NUtils.Localize("commander_button_remove"));

        _buttonState = ButtonState.Remove;
    }

    public void ShowReplaceButton()
    {
        _commanderBottom.state = CommanderBottom.State.ButtonBlue;

        _commanderBottom.SetButtonText(L10NUtils.Localize("commander_button_replace"));

        _buttonState = ButtonState.Replace;
    }

    public void ShowAddButton()
    {
        _commanderBottom.state = CommanderBottom.State.ButtonGreen;

        _commanderBottom.SetButtonText(L10NUtils.Localize("commander_button_add"));

        _buttonState = ButtonState.Add;
    }

    public void ShowAssignButton()
    {
        _commanderBottom.state = CommanderBottom.State.ButtonGreen;

        _commanderBottom.SetButtonText(L10NUtils.Localize("commander_button_assign"));

        _buttonState = ButtonState.Assign;
    }

    public void ShowNoButton()
    {
        _commanderBottom.state = CommanderBottom.State.Empty;

        _buttonState = CommanderStateView.ButtonState.NoButton;
    }

    public void ShowBottomTextBg(bool visible)
    {
        _commanderBottom.ShowBottomTextBg(visible);
    }

    /// <summary>
    /// For example, id 7 gives "commander_65_thumb_7" with small images or "commander_thumb_7"
    /// otherwise; PVE commanders always get the orc_01 portrait whatever their id.
    /// </summary>
    public string GetCommanderSpriteName()
    {
        if (!IsPVECommander)
        {
            if (_useSmallImages)
            {
                return "commander_65_thumb_" + CommanderId;
            }
            return "commander_thumb_" + CommanderId;
        }
        else
        {
            if (_useSmallImages)
            {
                return "commander_65_thumb_orc_01";
            }
            return "commander_thumb_orc_01";
        }
    }

    /// <summary>
    /// Show that the slot is locked for commanders to use.
    /// </summary>
	public void ShowLockedSlotState()
	{
		// Slot that cannot hold a commander yet: level and district are hidden and the top text is
		// the localized locked label rather than a name.
		_commanderBottom.ShowLevel(false);
        _commanderBottom.SetDistrictDefending(null);
		_statusButton.SetImageSprite(_useSmallImages ? "65_thumb_locked" : "80_thumb_locked");

        _statusButton.EnableOverlaySprite(false);
        _statusButton.EnableOutOfActionSprite(false);
        _statusButton.Progress = 0;
        _statusButton.SetTopText(L10NUtils.Localize("commander_state_locked").ToUpperDigit());
        _statusButton.SetBottomText(string.Empty);
	}

	/// <summary>
	/// Unfilled slot: like the locked slot but with the empty image and label, and it also hides
	/// the pending-change spinner.
	/// </summary>
	public void ShowEmptySlotState()
	{
		_commanderBottom.ShowLevel(false);
        _commanderBottom.SetDistrictDefending(null);
		_statusButton.SetImageSprite(_useSmallImages ? "65_thumb_empty" : "80_thumb_empty");

        _statusButton.EnableOverlaySprite(false);
        _statusButton.EnableOutOfActionSprite(false);
        _statusButton.Progress = 0;
        _statusButton.SetTopText(L10NUtils.Localize("troop_button_empty").ToUpperDigit());
        _statusButton.SetBottomText(string.Empty);
		_spinnerWheel.SetActive(false);
	}

    /// <summary>
    /// Unlike ShowLockedSlotState, this keeps the level visible and shows the commander's own name
    /// over the locked image.
    /// </summary>
    public void ShowLockedState()
    {
		_commanderBottom.ShowLevel(true);
        _commanderBottom.SetDistrictDefending(null);
        _statusButton.SetImageSprite(_useSmallImages ? "65_thumb_locked" : "80_thumb_locked");

        _statusButton.EnableOverlaySprite(false);
        _statusButton.EnableOutOfActionSprite(false);
        _statusButton.Progress = 0;
        _statusButton.SetTopText(GetCommanderName());
        _statusButton.SetBottomText(string.Empty);
    }

    public void ShowRosteredGridState()
    {
        _statusButton.SetImageSprite(GetCommanderSpriteName());

        _statusButton.EnableOverlaySprite(false);
        _statusButton.EnableOutOfActionSprite(false);
        _statusButton.Progress = 0;
        _statusButton.SetTopText(GetCommanderName());
        _statusButton.SetBottomText(string.Empty);
        // Resets the tint to white, undoing the light grey that SetCommanderData gives rostered
        // commanders in the grid layout.
        _statusButton.SetImageColor(Color.white);
    }

    public void SetXPGained(string xpGained)
    {
        _commanderBottom.SetXPGained(xpGained);
    }

    /// <summary>
    /// Only a view with the matching id that is active itself shows the spinner; inactive views
    /// ignore the request, so no spinner appears when they are shown later.
    /// </summary>
    public void OnCommanderStateChangeRequested(int commanderID)
    {
        if (CommanderId == commanderID)
        {
            if (gameObject.activeSelf == true)
            {
                _spinnerWheel.SetActive(true);
            }
        }
    }
}
