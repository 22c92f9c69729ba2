using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

/// <summary>
/// This is used on detail screens. LeaderboardRankWidget is used for the leaderboard rows
/// </summary>
public class RankMedalWidget : MonoBehaviour
{
  [SerializeField]
  protected UILabel _numberLabel = null;
  [SerializeField]
  protected UISprite _medal = null;

  private static readonly string GOLD_ICON      = "icon_position_gold";
  private static readonly string SILVER_ICON    = "icon_position_silver";
  private static readonly string BRONZE_ICON    = "icon_position_bronze";

	public int MedalHeight 
	{ 
		get 
		{ 
			return _medal.height;
		} 
	}

	public int MedalWidth 
	{ 
		get 
		{ 
			return _medal.width; 
		} 
	}

  /// <summary>
  /// Sets the rank that is displayed on the bottom tables and detail screens
  /// </summary>
  public void SetRank(int rankNumber, int rewardBracket, bool showMedal = true, bool showRank = true)
  {
    // The number label is hidden rather than cleared when the rank is not shown, so its old text
    // remains.
    _numberLabel.gameObject.SetActive(showRank);

    // set the number
    if (showRank)
    {
      _numberLabel.text = rankNumber.LocalizeNumber();
    }

    // determine whether or not to show the medal
    if (showMedal)
    {
			// A reward bracket of -1 means the medal follows the rank itself; any other bracket
			// overrides it. For example, rank 7 in bracket 2 shows silver.
			int medalValue = rewardBracket == -1 ? rankNumber : rewardBracket;
      if (medalValue == 3)
      {
        _medal.alpha = 1f;
        _medal.ChangeSprite(BRONZE_ICON);
      }
      else if (medalValue == 2)
      {
        _medal.alpha = 1f;
        _medal.ChangeSprite(SILVER_ICON);
      }
      else if (medalValue == 1)
      {
        _medal.alpha = 1f;
        _medal.ChangeSprite(GOLD_ICON);
      }
      else
      {
        // Values outside 1 to 3 hide the medal by alpha, keeping its size for the label height
        // below.
        _medal.alpha = 0f;
      }

      // The label is matched to the medal height so the number lines up with the medal.
      _numberLabel.height = _medal.height;
    }
  }
}
