/*
 * Base row of a report list. Setup fills the new marker and localized timestamp, the player name
 * and sigil only for non-PvE reports, and the target level only when it is 1 or more. ScaleCrest
 * fits a crest sprite to a 40-unit height, and ReleaseCrest hands the sigil sprite back through
 * the sigil controller.
 */
using Belvevik.Kotr.Utility;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class ReportListItem : MonoBehaviour
{
    public enum ReportType
    {
        BattleListItem,
        ScoutListItem
    }

    #region Variables

    [SerializeField]
    protected SigilSpriteController _sigilController;
    [SerializeField]
    protected UISprite _sigilSprite;
    [SerializeField]
    protected GameObject _newMarkerGroup;
    [SerializeField]
    protected UILabel _playerName;
    [SerializeField]
    protected UILabel _targetLevel;
    [SerializeField]
    protected GameObject _targetLevelBG;
    [SerializeField]
    protected UILabel _timeStamp;

    private float _crestHeight = 40f;

    #endregion

    #region Properties

    public string ReportId { get; protected set; }

    #endregion

    #region Public

    public void Setup(string reportId, ReportType type, bool isPve, string userID, string playerName, int level, CustomDateTime timestamp, bool isNew)
    {
        _newMarkerGroup.SetActive(isNew);
        _timeStamp.text = L10NUtils.LocalizeTimestamp(timestamp);

        if (isPve == false)
        {
            _playerName.gameObject.SetActive(true);
            _playerName.text = playerName;
            _sigilSprite.gameObject.SetActive(true);
            _sigilController.SetupSigilOwner(userID, playerName, true);
        }
        else
        {
            _playerName.gameObject.SetActive(false);
            _sigilSprite.gameObject.SetActive(false);
        }

        // A level below 1 hides both the level label and its background.
        if (level < 1)
        {
            _targetLevel.gameObject.SetActive(false);
            _targetLevelBG.SetActive(false);
        }
        else
        {
            _targetLevelBG.SetActive(true);
            _targetLevel.gameObject.SetActive(true);
            _targetLevel.text = L10NUtils.LocalizeNumber(level);
        }
    }

    protected void ScaleCrest(UISprite sprite)
    {
        var height = sprite.height;
        // Both sides are scaled by the same ratio and then floored, so an 80-high, 60-wide sprite
        // gets ratio 0.5 and becomes 40 by 30.
        var ratio = _crestHeight/height; 

        sprite.height = Mathf.FloorToInt(height * ratio);
        sprite.width = Mathf.FloorToInt(sprite.width * ratio);
    }

    public void ReleaseCrest()
    {
        _sigilController.ReleaseSprite();
    }

    #endregion
}
