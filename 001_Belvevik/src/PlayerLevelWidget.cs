using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

/// <summary>
/// Represents the widget on the left of the normal leaderboard rows.
/// Player level, or if there is no level, player sigil instead
/// </summary>
public class PlayerLevelWidget : MonoBehaviour
{
  [SerializeField]
  private DigitWidgetContainerBounds _bounds = null;
  [SerializeField]
  private UISprite _circle = null;
	[SerializeField]
	private UILabel _levelLabel = null;
  [SerializeField]
  private SigilSpriteController _sigil = null;
  [SerializeField]
  private TweenGroup _alphaGroup = null;
  [SerializeField]
  private Rect _showLevelRect;
  [SerializeField]
  private Rect _onlySigilRect;

  private static readonly string SPRITENAME_BLUE = "pip_20px-blue";
  private static readonly string SPRITENAME_GREY = "pip_20px-grey";

  public int PlayerLevel
  {
		set 
		{
      // A level of zero or less leaves the label blank rather than showing "0".
      _levelLabel.text = (value <= 0) ? string.Empty : value.LocalizeNumber();
		}
  }

  public string SigilUserId
  {
    get
    {
      return _sigil.UserId;
    }
  }

  /// <summary>
  /// Whether to use the level (hide player level instead of level)
  /// </summary>
  public bool UseLevel 
  {
    get
    {
      return _circle.gameObject.activeSelf;
    }
    set
    {
      _circle.gameObject.SetActive(value);
      // The container bounds follow the circle's visibility, so the row lays out with or without
      // the level column.
      _bounds.Extents = value ? _showLevelRect : _onlySigilRect;
    }
  }

  /// <summary>
  /// The circle is grey when the player cannot be attacked and blue otherwise; the sigil is rebuilt
  /// for the given user every time.
  /// </summary>
  public void SetData(int level, string userId, bool canAttack = true)
  {
    _circle.ChangeSprite((canAttack) ? SPRITENAME_BLUE : SPRITENAME_GREY);
    PlayerLevel = level;
    _sigil.SetupSigilOwner(userId, string.Empty, true);
  }

  public void Show()
  {
    // Fades in only when the sigil is not already fully opaque, so an already shown sigil is not
    // faded again.
    if (!Mathf.Approximately(_sigil.Sprite.alpha, 1f))
    {
      _alphaGroup.Play(true);
    }
  }

  public void Hide()
  {
    // Alpha is zeroed first so that a later Show sees a value other than 1 and replays the fade.
    _sigil.Sprite.alpha = 0f;
    _alphaGroup.Play(false);
  }
}
