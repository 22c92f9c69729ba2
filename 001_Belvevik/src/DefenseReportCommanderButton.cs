/*
 * One district commander slot on the login defence report. It shows the district's resource icon,
 * the commander's thumbnail or a blank portrait, a colour overlay for an unavailable commander,
 * and the experience gained when the commander fought. SetCommanderData stores the commander that
 * the click handler later uses, and with no commander it disables the touch collider so the slot
 * cannot be touched. Hover and press tint the thumbnail with 0.05 s colour tweens, and a click
 * opens the commanders screen focused on that commander.
 */
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class DefenseReportCommanderButton : MonoBehaviour
{
	#region Const

    private static readonly string KEEP_ICON = "icon-roster_resource-silver";
    private static readonly string FOOD_ICON = "icon-roster_resource-food";
    private static readonly string STONE_ICON = "icon-roster_resource-stone";
    private static readonly string ORE_ICON = "icon-roster_resource-ore";
    private static readonly string TIMBER_ICON = "icon-roster_resource-timber";

	private static readonly string NO_CMDR_SPRITE = "commander_blank";
	/// <summary>
	/// Formatted with the commander id, so id 12 gives hud_commander_thumb_12.
	/// </summary>
	private static readonly string CMDR_SPRITE = "hud_commander_thumb_{0}";

    private static readonly string EXP_LOC_KEY = "login_report_exp_gained";
	#endregion

	#region Variables

	[SerializeField]
	private UIEventListener _touchListener;
	[SerializeField]
	private BoxCollider _touchCollider;
	[SerializeField]
	private UISprite _commanderSprite;
	[SerializeField]
	private UISprite _colourOverlay;
    [SerializeField]
    private UILabel _expLabel;
    [SerializeField]
    private UISprite _resourceIcon;
    [SerializeField]
    private UISprite _selectedGlowSprite;
	[SerializeField]
	private Color _normal;
	[SerializeField]
	private Color _hover;
	[SerializeField]
	private Color _pressed;

	private IUIStateManager _stateManager;
	private CommanderData _commanderData;

	#endregion

	public UIEventListener EventListener
	{
		get { return _touchListener; }
	}

	private void Awake()
	{
		_stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;

		_touchListener.onHover -= OnCommanderHover;
		_touchListener.onHover += OnCommanderHover;

		_touchListener.onPress -= OnCommanderPress;
		_touchListener.onPress += OnCommanderPress;

		_touchListener.onClick -= OnCommanderClick;
		_touchListener.onClick += OnCommanderClick;

		// The glow starts hidden and is switched on only while the pointer hovers.
		_selectedGlowSprite.gameObject.SetActive(false);
	}

	private void OnCommanderHover(GameObject go, bool state)
	{
		_selectedGlowSprite.gameObject.SetActive(state);
		// Alpha is reset to 0 before the 0.05 s fade to 1, so the glow fades in again on each
		// hover; on hover-out the glow object is deactivated first.
		_selectedGlowSprite.alpha = 0f;
		TweenAlpha.Begin(_selectedGlowSprite.gameObject, 0.05f, 1f);
		TweenColor.Begin(_commanderSprite.gameObject, 0.05f, state ? _hover : _normal);
	}

	private void OnCommanderPress(GameObject go, bool state)
	{
		// On release the thumbnail tints back to the hover colour, not the normal one; a later
		// hover-out restores the normal colour.
		TweenColor.Begin(_commanderSprite.gameObject, 0.05f, state ? _pressed : _hover);
	}

	private void OnCommanderClick(GameObject go)
	{
		// An empty slot keeps a null commander and also has its collider disabled, so this check
		// is a second guard.
		if(_commanderData != null)
		{
			var args = new CommanderScreenArgs();
			args.commanderIdToShow = _commanderData.Id;

			var commandersUI = _stateManager.InstantiateUI(CommandersScreen.RES_ID, args);
            _stateManager.ShowUI(commandersUI);
		}
	}

    public void SetCommanderData(CommanderData commander, string districtId, int expGained, bool involvedInBattle)
    {
        _commanderData = commander;

        // A district id that matches none of these branches leaves the resource icon as it was.
        if (districtId.Equals(Utilities.DISTRICT_KEEP))
        {
            _resourceIcon.ChangeSprite(KEEP_ICON);
        }
        else if (districtId.Equals(Utilities.DISTRICT_TIMBER_PRODUCTION))
        {
            _resourceIcon.ChangeSprite(TIMBER_ICON);
        }
        else if (districtId.Equals(Utilities.DISTRICT_STONE_PRODUCTION))
        {
            _resourceIcon.ChangeSprite(STONE_ICON);
        }
        else if (districtId.Equals(Utilities.DISTRICT_ORE_PRODUCTION))
        {
            _resourceIcon.ChangeSprite(ORE_ICON);
        }
        else if (districtId.Equals(Utilities.DISTRICT_FOOD_PRODUCTION))
        {
            _resourceIcon.ChangeSprite(FOOD_ICON);
        }
        
        if(commander == null)
		{
			_expLabel.gameObject.SetActive(false);

			_commanderSprite.ChangeSprite(NO_CMDR_SPRITE);

			_touchCollider.enabled = false;
			_colourOverlay.gameObject.SetActive(false);
		}
		else
		{
			_touchCollider.enabled = true;

			_commanderSprite.ChangeSprite(string.Format(CMDR_SPRITE, commander.Id));

            // The overlay marks a commander that is injured, out of action or in the HOLDING
            // state.
            _colourOverlay.gameObject.SetActive(commander.Commander.IsInjured
                                                || commander.Commander.IsOutOfAction
                                                || commander.Commander.State == CommanderState.HOLDING);

            // The label is shown and refreshed only for a commander involved in the battle;
            // otherwise it is hidden and keeps its old text.
            _expLabel.gameObject.SetActive(involvedInBattle);
            if (involvedInBattle)
            {
                _expLabel.text = string.Format(L10NUtils.Localize(EXP_LOC_KEY), L10NUtils.LocalizeNumber(expGained));
            }
		}
    }
}
