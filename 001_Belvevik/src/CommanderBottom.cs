/*
 * Drives the bottom strip of a commander card. One enum-backed state decides which of two
 * look-alike buttons, their labels, the status label and the top text are visible. Separate
 * setters fill in label text, the commander level and a district icon. The state setter and
 * SetDistrictDefending both toggle the district icon, and the blue and green states also hide the
 * level, so whichever runs last decides what shows. To keep the icon or level visible, set the
 * state first and then call those setters.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using System;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.Services;

[RequireComponent(typeof(StatusButton))]
public class CommanderBottom : MonoBehaviour
{
    /// <summary>
    /// Each case of the state setter sets every button, button label and the status label
    /// explicitly, so no visibility from an earlier state survives.
    /// </summary>
    public enum State
    {
        Empty,
        Status,
        ButtonBlue,
        ButtonGreen
    }

    private State _state;

    [SerializeField] private GameObject _bottomTextBG;
    [SerializeField] private UIImageButton _buttonBlue;
    [SerializeField] private UIImageButton _buttonGreen;
    [SerializeField] private UILabel _blueButtonLabel;
    [SerializeField] private UILabel _greenButtonLabel;
    [SerializeField] private UILabel _statusLabel;
    [SerializeField] private GameObject _topText;
    [SerializeField] private UIEventListener _touchEventListener;
    [SerializeField] private UILabel _xpGainedLabel;
    //level shows at the bottom when a commander is being edited.
    [SerializeField] private GameObject _commanderLevelBg;
    [SerializeField] private UILabel _commanderLevel;
    //District defending icon
    [SerializeField] private UISprite _defendingDistrict;
    /// <summary>
    /// Holds the last district passed to SetDistrictDefending, so a repeated call with the same
    /// name skips the sprite lookup.
    /// </summary>
    private string _defendingDistrictName;

    void Awake()
    {
        // One touch area forwards hover and press to both buttons, so either one reacts visually
        // to touches. The state setter keeps at most one of them active.
        _touchEventListener.onHover += _buttonBlue.SimulateHover;
        _touchEventListener.onPress += _buttonBlue.SimulatePress;
 
        _touchEventListener.onHover += _buttonGreen.SimulateHover;
        _touchEventListener.onPress += _buttonGreen.SimulatePress;
    }

    /// <summary>
    /// Does nothing when the icon reference is unassigned. A null or empty district hides the icon,
    /// and a known district picks its 18px sprite: for example DISTRICT_ORE_PRODUCTION selects
    /// icon_18px_ore.
    /// </summary>
    public void SetDistrictDefending(string district)
	{
		if(_defendingDistrict != null)
		{
            if(district != _defendingDistrictName)
            {
                _defendingDistrictName = district;
                if (!string.IsNullOrEmpty(_defendingDistrictName))
                {
                    if (_defendingDistrictName.Equals(Utilities.DISTRICT_KEEP))
                    {
                        Utilities.ChangeSprite(_defendingDistrict, "icon_18px_silver");
                    }
                    else if (_defendingDistrictName.Equals(Utilities.DISTRICT_TIMBER_PRODUCTION))
                    {
                        Utilities.ChangeSprite(_defendingDistrict, "icon_18px_timber");
                    }
                    else if (_defendingDistrictName.Equals(Utilities.DISTRICT_STONE_PRODUCTION))
                    {
                        Utilities.ChangeSprite(_defendingDistrict, "icon_18px_stone");
                    }
                    else if (_defendingDistrictName.Equals(Utilities.DISTRICT_ORE_PRODUCTION))
                    {
                        Utilities.ChangeSprite(_defendingDistrict, "icon_18px_ore");
                    }
                    else if (_defendingDistrictName.Equals(Utilities.DISTRICT_FOOD_PRODUCTION))
                    {
                        Utilities.ChangeSprite(_defendingDistrict, "icon_18px_food");
                    }
                }
            }
			
			// Runs even when the name is unchanged, so calling again with the same district
			// re-shows an icon that a button state had hidden.
			_defendingDistrict.gameObject.SetActive(!string.IsNullOrEmpty(_defendingDistrictName));
		}
	}
    public void SetLevel(string level)
    {
        if (_commanderLevel != null)
        {
            _commanderLevel.text = level;
        }
    }
    /// <summary>
    /// Only acts when the level background is assigned, and then both the background and the level
    /// label follow the same flag.
    /// </summary>
    public void ShowLevel(bool visible)
    {
        if (_commanderLevelBg != null)
        {
            _commanderLevelBg.SetActive(visible);
            _commanderLevel.gameObject.SetActive(visible);
        }
    }

    public void ShowBottomTextBg(bool visible)
    {
        _bottomTextBG.SetActive(visible);
    }

    public void SetStatusText(string text)
    {
        _statusLabel.text = text;
    }

    /// <summary>
    /// Both button labels get the same text, so switching between ButtonBlue and ButtonGreen needs
    /// no second call.
    /// </summary>
    public void SetButtonText(string text)
    {
        _blueButtonLabel.text = text;
        _greenButtonLabel.text = text;
    }
    
    public void SetXPGained(string xpGained)
    {
        _xpGainedLabel.text = xpGained;
    }

    public State state
    {
        get { return _state; }
        set
        {
            _state = value;

            // Empty and Status leave the district icon and level display untouched; only the two
            // button states hide them.
            switch (_state)
            {
                case State.Empty:
                    _buttonBlue.gameObject.SetActive(false);
                    _buttonGreen.gameObject.SetActive(false);
                    _blueButtonLabel.gameObject.SetActive(false);
                    _greenButtonLabel.gameObject.SetActive(false);
                    _statusLabel.gameObject.SetActive(false);
                    _topText.gameObject.SetActive(true);

                    break;

                case State.Status:
                    _buttonBlue.gameObject.SetActive(false);
                    _buttonGreen.gameObject.SetActive(false);
                    _blueButtonLabel.gameObject.SetActive(false);
                    _greenButtonLabel.gameObject.SetActive(false);
                    _statusLabel.gameObject.SetActive(true);
                    _topText.gameObject.SetActive(true);
                    break;
                case State.ButtonBlue:
                    _buttonBlue.gameObject.SetActive(true);
                    _blueButtonLabel.gameObject.SetActive(true);
                    _greenButtonLabel.gameObject.SetActive(false);
                    _buttonGreen.gameObject.SetActive(false);
                    _statusLabel.gameObject.SetActive(false);
                    // The district icon reference also gates hiding the level background and
                    // label, so on cards without that icon these stay as ShowLevel left them.
                    if (_defendingDistrict != null)
                    {
                        _defendingDistrict.gameObject.SetActive(false);
                        _commanderLevelBg.SetActive(false);
                        _commanderLevel.gameObject.SetActive(false);
                    }

                    _topText.gameObject.SetActive(true);
                    break;
                case State.ButtonGreen:
                    _buttonBlue.gameObject.SetActive(false);
                    _buttonGreen.gameObject.SetActive(true);
                    _blueButtonLabel.gameObject.SetActive(false);
					_greenButtonLabel.gameObject.SetActive(true);
                    _statusLabel.gameObject.SetActive(false);
                    if (_defendingDistrict != null)
                    {
                        _commanderLevelBg.SetActive(false);
                        _commanderLevel.gameObject.SetActive(false);
                        _defendingDistrict.gameObject.SetActive(false);
                    }

                    // ButtonGreen is the only state that hides the top text.
                    _topText.gameObject.SetActive(false);
                    break;
            }
        }
    }
}
