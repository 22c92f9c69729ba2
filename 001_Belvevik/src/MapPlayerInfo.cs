using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.KingdomInfo;

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

using UnityEngine;

/// <summary>
/// Controls what information to display for the MapPlayerInfo widget.
/// This widget is supposed to be used to show information about player owned objects.
/// </summary>
public class MapPlayerInfo : MonoBehaviour
{
    [SerializeField]
    private SigilSpriteController _sigil;
    [SerializeField]
    private UILabel _playerName;
    [SerializeField]
    private UILabel _allianceName;
    [SerializeField]
    private UISprite _otherRealmFlag;
    [SerializeField]
    private UILabel _otherRealmLabel;

    private static readonly string REALM_LOC_KEY = "army_marker_realm_id";
    private static readonly string NO_ALL_LOC_KEY = "chatscreen_sub_no_alliance";

    /// <summary>
    /// Passes -1 as realm id with inOtherRealm false, so the realm label is not touched.
    /// </summary>
    public void SetData(string userId, KingdomInfo kingdomInfo, AllianceInfo allianceInfo, bool otherPlayer = false)
    {
        SetData(userId, kingdomInfo, allianceInfo, -1, false, otherPlayer);
    }

    /// <summary>
    /// Initializes the widget with the passed in data.
    /// </summary>
    /// <param name="kingdomInfo"> Commander's KingdomInfo.</param>
    /// <param name="allianceInfo"> Commander's AllianceInfo. Can be null if Commander is not in an Alliance.</param>
    /// <param name="inOtherRealm"> If this commander belongs to another realm set to true. If set to true, the passed in realmId HAS to be a positive number.</param>
    /// <param name="realmId"> Realm block number ranging from 0 and up. </param>
    /// <param name="otherPlayer">Whether or not this is another player's alliance or my own. (Used to color the alliance acronym)</param>
    public void SetData(string userId, KingdomInfo kingdomInfo, AllianceInfo allianceInfo, int realmId, bool inOtherRealm, bool otherPlayer = false)
    {
        // allianceInfo may be null, giving a grey "no alliance" text; kingdomInfo must not be
        // null.
        _sigil.SetupSigilOwner(userId, kingdomInfo.Name);
        _playerName.text = kingdomInfo.Name;
        _playerName.color = Color.white;
        _allianceName.text = allianceInfo == null ? L10NUtils.Localize(NO_ALL_LOC_KEY) : allianceInfo.Name;
        _allianceName.color = allianceInfo == null ? Utilities.KOTR_Grey_Color : (otherPlayer ? Utilities.KOTR_Alliance_OnBlack_Other_Color : Utilities.KOTR_Alliance_OnBlack_Own_Color);
        
        if (_otherRealmFlag != null)
        {
            _otherRealmFlag.gameObject.SetActive(inOtherRealm);
        }

        // The realm label is written only for another realm and is not cleared otherwise, so it
        // keeps any earlier text.
        if (inOtherRealm)
        {
            _otherRealmLabel.text = string.Format(L10NUtils.Localize(REALM_LOC_KEY), realmId);
        }
    }

    /// <summary>
    /// Clears all text and disables sigil from showing.
    /// </summary>
    public void ClearData()
    {
        // Sets grey "?" placeholders. The realm label text is left as it is.
        _sigil.ReleaseSprite();
        _playerName.text = "?";
        _playerName.color = Utilities.KOTR_Grey_Color;
        _allianceName.text = "?";
        _allianceName.color = Utilities.KOTR_Grey_Color;
        if (_otherRealmFlag != null)
        {
            _otherRealmFlag.gameObject.SetActive(false);
        }
    }
}
