/*
 * Shows one reward bracket: a label with the position range, a medal drawn by a spawned
 * RankMedalWidget, and an amount label worded by reward type. Awake must run before SetData or
 * Clear, because it creates the medal widget that both of them use.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class RewardWidget : MonoBehaviour
{
  private static readonly string TROOP_FMT = "unit_TRINITY_UNIT_short_{0}";
  private static readonly string GOLD_LOC_KEY = "leaderboards_screen_gold_reward";

  [SerializeField]
  private PrefabInstantiator _medalHolder = null;
  [SerializeField]
  private UILabel _levelBandLabel = null;
  [SerializeField]
  private UILabel _countLabel = null;
  [SerializeField]
  private UISprite _divider = null;

  private RankMedalWidget _medalWidget;

  public void DisableDivider()
  {
    this._divider.gameObject.SetActive(false);
  }

  private void Awake()
  {
    this._medalWidget = this._medalHolder.InstantiatePrefab<RankMedalWidget>();
    // Rank 1 with bracket 1 selects the gold medal, and the final false hides the rank number, so
    // the widget starts with a bare gold medal and empty labels.
    this._medalWidget.SetRank(1, 1, true, false);
    this._levelBandLabel.text = string.Empty;
    this._countLabel.text = string.Empty;
  }

  public void SetData(Reward reward, int rewardBand)
  {
    // level band
    if (reward.StartPosition == reward.EndPosition)
    {
      this._levelBandLabel.text = reward.StartPosition.LocalizeNumber();
    }
    else
    {
      // A bracket from 4 to 10 reads "4 - 10", while a single position such as 1 reads just "1".
      this._levelBandLabel.text = string.Format("{0} - {1}", reward.StartPosition.LocalizeNumber(), reward.EndPosition.LocalizeNumber());
    }

    // medal
    this._medalWidget.SetRank(reward.StartPosition, rewardBand, true, false);
    
    // count
    if (reward.RewardType == RewardType.TROOPS)
    {
      // Troop rewards build a localization key from the troop id to name the troop, then append
      // the amount, giving text like "name x5".
      this._countLabel.text = string.Format("{0} x{1}", string.Format(TROOP_FMT, reward.MetaData.troopId).Localize(), reward.Amount.LocalizeNumber());
    }
		else if (reward.RewardType == RewardType.GOLD)
		{
			this._countLabel.text = string.Format("{0} {1}", reward.Amount.LocalizeNumber(), GOLD_LOC_KEY.Localize());
		}
    else
    {
      this._countLabel.text = reward.Amount.LocalizeNumber();
    }
  }

  public void Clear(int level)
  {
    this._levelBandLabel.text = string.Empty;
    this._countLabel.text = string.Empty;
    // The level is passed as both rank and bracket, so 1, 2 or 3 shows a medal and any other value
    // hides it.
    this._medalWidget.SetRank(level, level, true, false);
  }
}
