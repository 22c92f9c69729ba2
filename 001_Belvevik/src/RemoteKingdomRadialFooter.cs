/*
 * Footer of the radial menu shown for another player's kingdom. It fills the name-and-power label,
 * the alliance line and an out-of-range warning, and sizes the background for shielded kingdoms.
 * It also caches the kingdom id, name, power and level-range flag, which RemoteKingdomRadialMenu
 * reads back when it opens the attack screen.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model.Info;

public class RemoteKingdomRadialFooter : MonoBehaviour
{
    public UILabel _kingdomName;
    public UILabel _warningLabel;
    public UILabel _allianceLabel;
	public UISprite _backgroundSprite;

    string _kingdomNameValue;
    /// <summary>
    /// Holds the power passed to SetPower and is exposed as KingdomLevelValue.
    /// </summary>
    int _kingdomLevelValue;
    bool _inLevelRangeValue;

    public string KingdomIdValue { get; private set; }
    public string KingdomNameValue { get { return _kingdomNameValue; } }
    public int KingdomLevelValue { get { return _kingdomLevelValue; } }
    public bool InLevelRange { get { return _inLevelRangeValue; } }

	/// <summary>
	/// Three outcomes: a member gets the alliance line, tagged as leader when the user created the
	/// alliance; a pending member gets the pending tag; anyone else gets a grey "no alliance" text.
	/// Null info or an empty user id also gives the grey text. The colour argument tells our own
	/// alliance apart from others.
	/// </summary>
	public void SetAlliance(string userID, AllianceInfo info)
	{
        if (info == null || string.IsNullOrEmpty(userID))
        {
            _allianceLabel.text = L10NUtils.Localize("chatscreen_sub_no_alliance");
            _allianceLabel.color = Utilities.KOTR_Grey_Color;
            return;
        }

        if (info.Members.Contains(userID) == true)
        {
            string leader = (userID == info.Creator) ? L10NUtils.Localize("alliances_description_leader") : string.Empty;
                
            _allianceLabel.text = string.Format(L10NUtils.Localize("alliances_description"), 
                info.ContainsPlayer() ? Utilities.COLOR_Alliance_own : Utilities.COLOR_Alliance_other,
                info.Name, 
                leader, 
                info.Members.Count,
                info.MaxMembers);

            _allianceLabel.color = Color.white;
        }
        else if (info.PendingMembers.Contains(userID))
        {
            _allianceLabel.text = string.Format(L10NUtils.Localize("alliances_description"), 
                info.ContainsPlayer() ? Utilities.COLOR_Alliance_own : Utilities.COLOR_Alliance_other, 
                info.Name, 
                L10NUtils.Localize("alliances_description_pending"), 
                info.Members.Count,
                info.MaxMembers);

            _allianceLabel.color = Color.white;
        }
        else
        {
            _allianceLabel.text = L10NUtils.Localize("chatscreen_sub_no_alliance");
            _allianceLabel.color = Utilities.KOTR_Grey_Color;
        }
	}

	public void SetAll(string kingdomId, string kingdomName, int power, float distance, bool inDistanceRange, bool inLevelRange, int r, int rx, int ry)
	{
		KingdomIdValue = kingdomId;
        // Power must be stored before SetName, because SetName formats the label with the stored
        // power; reversing these two calls would show the previous kingdom's power.
        SetPower(power);
        SetName(kingdomName);
		SetInDistanceRange(inDistanceRange);
        _inLevelRangeValue = inLevelRange;
	}
	
	public void SetName(string kingdomName)
	{
        _kingdomNameValue = kingdomName;
        // The label uses whatever power was last stored, so calling SetName alone keeps the old
        // power in the text.
        _kingdomName.text = string.Format(L10NUtils.Localize("kingdom_name_power"),kingdomName,_kingdomLevelValue);
	}

	public void SetPower(int power)
	{
        _kingdomLevelValue = power;
    }
	
	/// <summary>
	/// The warning label is hidden while in range, and is shown with the out-of-range text
	/// otherwise.
	/// </summary>
	public void SetInDistanceRange(bool inDistanceRange)
	{
		if (inDistanceRange)
		{
			_warningLabel.gameObject.SetActive(false);
		}
		else
		{
			_warningLabel.gameObject.SetActive(true);

			_warningLabel.text = L10NUtils.Localize("map_distance_out_of_range");
		}
	}

	public void SetShielded(bool shielded)
	{
		// A shielded kingdom gets a taller background sprite than an unshielded one.
		_backgroundSprite.height = shielded ? 90 : 62;
	}

	public void SetInLevelRange(bool inLevelRange)
	{
		_inLevelRangeValue = inLevelRange;
	}
}
