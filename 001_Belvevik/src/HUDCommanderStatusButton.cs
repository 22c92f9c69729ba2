/*
 * Drives one commander slot in the HUD roster from a CommanderData and a locked flag.
 * SetCommanderData first derives visibility flags from state, injury, healing and out-of-action
 * status. It then picks label, bar colours and fill amounts per state, lets injury or healing
 * override them, and applies everything to the serialized UI objects in one pass. Healing progress
 * is kept between calls in _lastProgress so the commander service hears once when healing reaches
 * zero. Selected moves and refills the thumbnail and toggles a glow.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using System;
using UnityEngine;
using Belvevik.Kotr.Api;

public class HUDCommanderStatusButton : MonoBehaviour
{
	[SerializeField]
	private BaseTutorialStateHandler _tutorialHandler;
	[SerializeField]
	private UIEventListener _touchListener;
	[SerializeField]
	private GameObject _addIcon;
	[SerializeField]
	private GameObject _lockedIcon;
	[SerializeField]
	private UISprite _commanderSprite;
	[SerializeField]
	private UISprite _primaryProgressBar;
	[SerializeField]
	private UISprite _overlayProgressBar;
	[SerializeField]
	private GameObject _barDivider;
	[SerializeField]
	private UISprite _colourOverlay;
	[SerializeField]
	private GameObject _capacityBarOverlay;
	[SerializeField]
	private UILabel _textLabel;
	[SerializeField]
	private GameObject _nameButtonBG;
	[SerializeField]
	private GameObject _commanderLevelHolder;
	[SerializeField]
	private UILabel _commanderLevelLabel;
	[SerializeField]
	private UISprite _resourceIcon;
	[SerializeField]
	private UISprite _selectedGlowSprite;

	/// <summary>
	/// Backing field for Selected. The setter touches the sprites only when the value actually
	/// changes.
	/// </summary>
	private bool _selected;

	/// <summary>
	/// Fetched from the shared service registry in Awake. The healing branch of SetCommanderData
	/// relies on Awake having run.
	/// </summary>
	private ICommanderService CommanderService;
	/// <summary>
	/// Last seen HealingCompletion. It starts at 1, so a first call that already sees zero still
	/// counts as a drop.
	/// </summary>
	private float _lastProgress = 1.0f;

	/// <summary>
	/// Set by SetCommanderData to the commander's id, or to 0 for locked and empty slots.
	/// </summary>
	public int CommanderId { get; set; }

	public UIEventListener EventListener
	{
		get
		{
			return _touchListener;
		}
	}

	/// <summary>
	/// Mirrors the isLocked argument of the last SetCommanderData call.
	/// </summary>
	public bool IsLocked { get; protected set; }

	public bool Selected 
	{
		get
		{
			return _selected;
		}

		set
		{
			if (value != _selected)
			{
				_selected = value;
				
				// An unselected thumbnail sits 10 units lower and is drawn with a partial fill. A
				// selected one returns to the origin with a full fill.
				Vector3 offset = new Vector3(0, value ? 0.0f : -10.0f, 0);
				
				_commanderSprite.transform.localPosition = offset;
				_commanderSprite.fillAmount = value ? 1.0f : 0.914f;

				_selectedGlowSprite.gameObject.SetActive(_selected);
			}
		}
	}

	void Awake()
	{
		CommanderService = (ICommanderService) KotrContext.Instance.Services.GetService(KotrContext.ServiceType.COMMANDER_SERVICE);
	}

  public void SetCommanderData(CommanderData commander, bool isLocked)
  {
    this.IsLocked = isLocked;

    // Without a commander, every state value below falls back to IDLE and false, so an empty slot
    // is evaluated like an idle, healthy one.
    var addButtonVisible = commander == null && !isLocked;
    var isLockedVisible = isLocked;
    var iconToShow = commander != null && !isLocked;

    var state = commander != null ? commander.Commander.State : CommanderState.IDLE;
    var injured = commander != null ? commander.Commander.IsInjured : false;
    var isHealing = commander != null ? commander.Commander.IsHealing : false;
    var isOutOfActioned = commander != null ? commander.Commander.IsOutOfAction : false;
    // The divider shows while healing, or while injured or out of action in any state other than
    // IDLE or RETURNING. Its result drives _overlayProgressBar's visibility at the end.
    var barDividerVisible = (injured == true && (state != CommanderState.IDLE && state != CommanderState.RETURNING)) || (isOutOfActioned == true && (state != CommanderState.IDLE && state != CommanderState.RETURNING)) || isHealing == true;
    // For example, an idle injured commander gives false for the divider but true here through the
    // IDLE-and-injured clause. A locked slot always hides this bar.
    var primaryProgressBarVisible = (state != CommanderState.IDLE || barDividerVisible || (state == CommanderState.IDLE && (injured == true || isOutOfActioned == true))) && isLocked == false;
    var overlayBarVisible = (state != CommanderState.IDLE || injured == true) && commander != null && isLocked == false;
    var resourceBarVisible = commander == null || state != CommanderState.IDLE || injured == true;
    var nameButtonVisible = commander != null && state == CommanderState.IDLE && injured == false && isLocked == false;
    var commanderLevelVisible = commander != null && !isLocked;
    // The resource icon appears only for DEFENDING or GATHERING, whose branches below set its
    // sprite.
    var resourceIconVisible = (state == CommanderState.DEFENDING || state == CommanderState.GATHERING) && !isLocked;

    // Defaults that stay in effect when no branch below changes them: white bars, zero fill, empty
    // label.
    var colorOfBar = Color.white;
    var colorOfOverlayBar = Color.white;
    var colorOfFillerBar = Color.white;
    var primaryFillAmmount = 0.0f;
    var overlayFillAmmount = 0.0f;
    var labelContents = string.Empty;
    
    // Locked takes precedence over empty, so a locked slot passed a commander still shows the
    // locked text and id 0.
    if(isLocked) 
    {
      labelContents = L10NUtils.Localize("locked_caps");
      this.CommanderId = 0;
    }
    else if(commander == null) 
    {
      labelContents = L10NUtils.Localize("commander_states_label_ADD");
      this.CommanderId = 0;
    }
    else 
    {  
      this.CommanderId = commander.Id;
      _commanderLevelLabel.text = L10NUtils.LocalizeNumber(commander.Level.Id);
      // The thumbnail sprite name is built from the id, e.g. id 12 gives hud_commander_thumb_12.
      _commanderSprite.ChangeSprite("hud_commander_thumb_" + this.CommanderId);

      switch (state)
      {
        case CommanderState.IDLE:
          labelContents = L10NUtils.Localize("commander_name_CMD_" + this.CommanderId).ToUpperDigit();
          break;
        case CommanderState.DEFENDING:
          {
            colorOfFillerBar = Utilities.KOTR_Grey_Color;
            primaryFillAmmount = 1.0f;
            colorOfBar = Utilities.KOTR_Grey_Color;
            // The defending district picks the resource icon. A district matching none of these
            // leaves the previous sprite in place.
            if(commander.DefendingDistrict.Equals(Utilities.DISTRICT_KEEP)) {
              _resourceIcon.ChangeSprite("icon-roster_resource-silver");
            } else if(commander.DefendingDistrict.Equals(Utilities.DISTRICT_TIMBER_PRODUCTION)) {
              _resourceIcon.ChangeSprite("icon-roster_resource-timber");
            } else if(commander.DefendingDistrict.Equals(Utilities.DISTRICT_STONE_PRODUCTION)) {
              _resourceIcon.ChangeSprite("icon-roster_resource-stone");
            } else if(commander.DefendingDistrict.Equals(Utilities.DISTRICT_ORE_PRODUCTION)) {
              _resourceIcon.ChangeSprite("icon-roster_resource-ore");
            } else if(commander.DefendingDistrict.Equals(Utilities.DISTRICT_FOOD_PRODUCTION)) {
              _resourceIcon.ChangeSprite("icon-roster_resource-food");
            }

            labelContents = L10NUtils.Localize("commander_states_label_DEFENDING");
            break;
          }
        case CommanderState.ATTACKING:
          colorOfBar = Utilities.KOTR_Blue_Color;
          colorOfFillerBar = Utilities.KOTR_Blue_Color;
          // Journey fill comes straight from the model. ShowTime swaps in the state label once the
          // time left is zero or less.
          primaryFillAmmount = commander.Commander.JourneyCompletion;
          labelContents = ShowTime(commander.Commander.JourneyTimeLeft, "commander_states_label_ATTACKING");
          break;
        case CommanderState.HOLDING:
          colorOfBar = Utilities.KOTR_Alliance_Own_Color;
          colorOfFillerBar = Utilities.KOTR_Alliance_Own_Color;
          primaryFillAmmount = 1.0f;
          labelContents = L10NUtils.Localize("commander_states_label_HOLDING");
          break;
        case CommanderState.GATHERING:
          colorOfBar = Utilities.KOTR_Green_Color;
          colorOfFillerBar = Utilities.KOTR_Green_Color;
          
          // A callback that runs after this method has finished applies its value itself.
          commander.GetCarryCapacityProgress((float progress) =>
          {
            primaryFillAmmount = progress;
            _primaryProgressBar.fillAmount = progress;
          });

          commander.GetResourcesCollected((int collected) =>
          {
            labelContents = collected.ToString();
            _textLabel.text = labelContents;
          });

          // A gathering commander without a resource tile, or with a type not listed, keeps
          // whatever icon sprite it had.
          if (commander.ResourceTile != null)
          {
            switch (commander.ResourceTile.Type)
            {
              case ResourceTypes.FOOD:
                _resourceIcon.ChangeSprite("icon-roster_resource-food");
                break;
              case ResourceTypes.TIMBER:
                _resourceIcon.ChangeSprite("icon-roster_resource-timber");
                break;
              case ResourceTypes.STONE:
                _resourceIcon.ChangeSprite("icon-roster_resource-stone");
                break;
              case ResourceTypes.ORE:
                _resourceIcon.ChangeSprite("icon-roster_resource-ore");
                break;
              case ResourceTypes.SILVER:
                _resourceIcon.ChangeSprite("icon-roster_resource-silver");
                break;
            }
          }

          break;
        case CommanderState.RETURNING:
          colorOfBar = Color.white;
          colorOfFillerBar = Color.white;
          primaryFillAmmount = commander.Commander.JourneyCompletion;
          labelContents = ShowTime(commander.Commander.JourneyTimeLeft, "commander_states_label_RETURNING");
          break;
      }
    }

    // Injury and healing are applied after the state switch so they can override its colours,
    // label and fill.
    if(commander != null)
    {
      // Injured but not yet healing: the bar turns red when idle, returning or out of action. When
      // idle, the primary bar shows the injury; in other states the overlay bar shows it on top of
      // the state's fill.
      if(injured == true && isHealing == false)
      {
        if(state == CommanderState.IDLE || state == CommanderState.RETURNING || isOutOfActioned == true)
        {
          colorOfBar = Utilities.KOTR_Red_Color;
        }
        // The label switches to INJURED only when idle or when defending while out of action.
        // Other states keep their state text.
        if(state == CommanderState.IDLE || (state == CommanderState.DEFENDING && isOutOfActioned == true))
        {
          labelContents = L10NUtils.Localize("commander_states_label_INJURED");
        }
        if(state == CommanderState.IDLE)
        {
          primaryFillAmmount = commander.Commander.InjuredPercentage;
          colorOfFillerBar = Utilities.KOTR_Red_Color;
        }
        else
        {
          colorOfOverlayBar = Utilities.KOTR_Red_Color;
          overlayFillAmmount = commander.Commander.InjuredPercentage;
        }
      }
      else if(isHealing == true)
      {
        colorOfBar = Utilities.KOTR_Red_Color;
        primaryFillAmmount = 1.0f;
        colorOfFillerBar = Utilities.KOTR_Red_Color;
        colorOfOverlayBar = Utilities.KOTR_Grey_Color;
        // Overlay fill runs opposite to HealingCompletion, so a completion of 0.25 gives an
        // overlay of 0.75.
        overlayFillAmmount = 1.0f - commander.Commander.HealingCompletion;
        labelContents = ShowTime(commander.Commander.HealingTimeLeft, "commander_states_label_HEALING");

        float currentProgress = commander.Commander.HealingCompletion;

        // Fires only on a drop to zero or below. A previous 0.2 and a current 0 call the service,
        // while a following call with 0 again sees no drop and does not repeat it.
        if(_lastProgress > currentProgress && currentProgress <= 0.0f)
        {
          CommanderService.SetCommanderAsHealed(commander.Id);
        }

        _lastProgress = currentProgress;
      }
    }

    _addIcon.SetActive(addButtonVisible);
    _lockedIcon.SetActive(isLockedVisible);
    _commanderSprite.gameObject.SetActive(iconToShow);
    _primaryProgressBar.gameObject.SetActive(primaryProgressBarVisible);
    _overlayProgressBar.gameObject.SetActive(barDividerVisible);
    _colourOverlay.gameObject.SetActive(overlayBarVisible);
    _capacityBarOverlay.SetActive(resourceBarVisible);
    _nameButtonBG.SetActive(nameButtonVisible);
    _commanderLevelHolder.SetActive(commanderLevelVisible);
    _resourceIcon.gameObject.SetActive(resourceIconVisible);
    _textLabel.text = labelContents;
    _colourOverlay.color = colorOfBar;
    _primaryProgressBar.color = colorOfFillerBar;
    _primaryProgressBar.fillAmount = primaryFillAmmount;
    _overlayProgressBar.color = colorOfOverlayBar;
    _overlayProgressBar.fillAmount = overlayFillAmmount;

    // Registers the slot with the tutorial system under one shared name, with the commander id (0
    // when locked or empty) as extra info. ReadyToRegister is set last.
    _tutorialHandler.FieldName = "tut_commander_button";
    _tutorialHandler.AdditionalInfo = (IComparable) this.CommanderId;
    _tutorialHandler.Value = null;
    _tutorialHandler.ReadyToRegister = true;
  }

	/// <summary>
	/// Returns the localized remaining time while it is positive. At zero or below it returns the
	/// given key localized, e.g. an attack with 0 left shows the ATTACKING text.
	/// </summary>
	private string ShowTime(long time, string textWhenZeroOrUnder)
	{
		if(time <= 0)
		{
			return L10NUtils.Localize(textWhenZeroOrUnder);
		}
		return L10NUtils.LocalizeTime(time);
	}
}
