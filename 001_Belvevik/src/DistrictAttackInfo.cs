/*
 * Shows one commander's details in a map panel. Awake loads the commander image atlas, and SetData
 * fills name, army size, level, sigil, portrait and troop percentages, or blanks them for null.
 * Reveal plays the reveal or hide clip. _shouldShow remembers a reveal asked for before data
 * arrived, so the next non-null SetData plays it, and IsOpen, read but never set by this class,
 * stops a clip playing when the panel is already in that state.
 */
using System;

using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Services;

public class DistrictAttackInfo : MonoBehaviour 
{
	[SerializeField] GameObject _foregroundHolder;
	[SerializeField] GameObject _backgroundHolder;
	[SerializeField] UISprite _mainBackground;
	[SerializeField] UISprite _arrow;
	[SerializeField] UILabel _commanderName;
    [SerializeField] UILabel _armySize;
    [SerializeField] GameObject _levelHolder;
    [SerializeField] UILabel _levelLabel;
	[SerializeField] UISprite _commanderImage;
  [SerializeField] SigilSpriteController _sigil;
    [SerializeField] GameObject _infantryIcon;
  [SerializeField] UILabel _infantryPercentage;
    [SerializeField] GameObject _rangedIcon;
	[SerializeField] UILabel _rangedPercentage;
    [SerializeField] GameObject _cavalryIcon;
	[SerializeField] UILabel _cavalryPercentage;
    [SerializeField] GameObject _monsterIcon;
	[SerializeField] UILabel _monsterPercentage;
	[SerializeField] Animation _animation;


    private bool _shouldShow = false;
    private CommanderMapData _data;
    private UIAtlas _commanderAtlas;
    public bool IsOpen = false;
	private void Awake()
	{
        // Each instance loads the atlas by asset path and assigns it to the portrait before any
        // sprite name is set.
        GameObject pf = ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_troop_image_atlas", typeof(UIAtlas)) as GameObject;
        _commanderAtlas = pf.GetComponent<UIAtlas>();
		_commanderImage.atlas = _commanderAtlas;
		var defaultColor = Utilities.KOTR_Red_Color;
		// Background and arrow both start in the same red.
		_mainBackground.color = _arrow.color = defaultColor;
        _shouldShow = false;
        _data = null;
	}


    /// <summary>
    /// These are virtual so a subclass can swap the clips that Reveal and SetData play.
    /// </summary>
    protected virtual string RevealAnimationName { get { return "AttackDistrictRevealAnimation"; } }
    protected virtual string HideAnimationName { get { return "DistrictAttackHideAnimation"; } }

    public void Reveal(bool forward)
    {
		// Without an Animation, Reveal does nothing, not even recording _shouldShow.
		if(_animation != null)
        {
            _shouldShow = forward;
            // Reads as (data set, forward, closed) or (backward, open): revealing needs data and a
            // closed panel, while hiding needs only an open one. Reveal(true) with no data just
            // sets _shouldShow, and a later SetData(data) plays the reveal.
            if (_data != null && forward && !IsOpen || !forward && IsOpen)
            {
                _animation.Play(forward ? RevealAnimationName : HideAnimationName);
            }
		}
	}

    public void SetData(CommanderMapData data)
    {
        _data = data;
        if (data != null)
        {
            // Plays the reveal asked for earlier; _shouldShow stays set, so each later non-null
            // SetData reveals again whenever the panel is closed.
            if (_shouldShow && !IsOpen)
            {
                _animation.Play(RevealAnimationName);
            }

            var commander = data.Commander;
            _commanderName.text = L10NUtils.Localize("commander_name_CMD_" + commander.CommanderId).ToUpperDigit();

            _armySize.gameObject.SetActive(true);
            _armySize.text = string.Format(L10NUtils.Localize("scouting_army_size"), data.Commander.ArmySize);

            _levelHolder.SetActive(true);
            _levelLabel.text = L10NUtils.LocalizeNumber(data.Commander.Level);

            SetCommanderSprite("hud_commander_thumb_" + commander.CommanderId);

            _sigil.gameObject.SetActive(true);
            _sigil.SetupSigilOwner(data.Commander.UserId, data.Kingdom.Name);


            // Each troop type shows its icon and a localized percentage only when its share is
            // above zero, so Infantry 40 gives "40%", while zero shows "-" and hides the icon.
            if (commander.Breakdown.Infantry > 0)
            {
                _infantryIcon.SetActive(true);
                _infantryPercentage.text = L10NUtils.LocalizeNumber(commander.Breakdown.Infantry) + "%";
            }
            else
            {
                _infantryIcon.SetActive(false);
                _infantryPercentage.text = "-";
            }
            if (commander.Breakdown.Ranged > 0)
            {
                _rangedIcon.SetActive(true);
                _rangedPercentage.text = L10NUtils.LocalizeNumber(commander.Breakdown.Ranged) + "%";
            }
            else
            {
                _rangedIcon.SetActive(false);
                _rangedPercentage.text = "-";
            }
            if (commander.Breakdown.Cavalry > 0)
            {
                _cavalryIcon.SetActive(true);
                _cavalryPercentage.text = L10NUtils.LocalizeNumber(commander.Breakdown.Cavalry) + "%";
            }
            else
            {
                _cavalryIcon.SetActive(false);
                _cavalryPercentage.text = "-";
            }
            if (commander.Breakdown.Monster > 0)
            {
                _monsterIcon.SetActive(true);
                _monsterPercentage.text = L10NUtils.LocalizeNumber(commander.Breakdown.Monster) + "%";
            }
            else
            {
                _monsterIcon.SetActive(false);
                _monsterPercentage.text = "-";
            }
        }
        else
        {
            // Null data hides the panel if it is open and resets every field to its empty look,
            // including the blank portrait.
            if (IsOpen)
            {
                _animation.Play(HideAnimationName);
            }
            _sigil.gameObject.SetActive(false);
            _levelHolder.SetActive(false);
            _commanderName.text = L10NUtils.Localize("no_commander");
            SetCommanderSprite("commander_blank");
            _infantryIcon.SetActive(false);
            _rangedIcon.SetActive(false);
            _cavalryIcon.SetActive(false);
            _monsterIcon.SetActive(false);
            _armySize.gameObject.SetActive(false);
            _infantryPercentage.text = _monsterPercentage.text = _cavalryPercentage.text = _rangedPercentage.text = "-";
        }
    }

	/// <summary>
	/// Deactivates both holders at once without any clip, leaving IsOpen and _shouldShow unchanged.
	/// </summary>
	public void HideImmediate()
	{
		_foregroundHolder.SetActive(false);
		_backgroundHolder.SetActive(false);
	}

    private void SetCommanderSprite(string spriteName)
    {
        _commanderImage.ChangeSprite(spriteName);
        // The portrait is drawn as an inverted vertical fill at 0.93, so 7% of the sprite is left
        // undrawn.
        _commanderImage.type = UISprite.Type.Filled;
        _commanderImage.fillDirection = UISprite.FillDirection.Vertical;
        _commanderImage.invert = true;
        _commanderImage.fillAmount = 0.93f;
    }
}
