/*
 * Shows one RewardWidget per configured holder and maps a leaderboard position to a 1-based reward
 * bracket. SetData keeps its own copy of the rewards, which CalcRewardBracket searches later, so
 * brackets follow the last data set.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Model.Platform;

public class TournamentRewardsWidget : MonoBehaviour {

    [SerializeField]
    private PrefabInstantiator[] _rewardsHolder;

    private RewardWidget[] _rewardArr;
    private List<Reward> _rewards = new List<Reward>(3);

    private void Awake() {
        _rewardArr = new RewardWidget[_rewardsHolder.Length];

        for (int i = 0; i < _rewardsHolder.Length; i++) {
            _rewardArr[i] = _rewardsHolder[i].InstantiatePrefab<RewardWidget>();
            if (i == _rewardsHolder.Length - 1) {
                _rewardArr[i].DisableDivider();
            }
        }
    }

    public void SetData(List<Reward> rewards) {
        _rewards.Clear();
        _rewards.AddRange(rewards);

        for (int i = 0; i < _rewardsHolder.Length; i++) {
            // Slots past the reward count are cleared with their 1-based index. Rewards beyond the
            // number of holders are not shown but still count for bracket lookup.
            if (i + 1 <= rewards.Count) {
                _rewardArr[i].SetData(rewards[i], i + 1);
            } else {
                _rewardArr[i].Clear(i + 1);
            }
        }
    }

    /// <summary>
    /// Returns the 1-based index of the first matching reward: a range match when EndPosition is
    /// positive, otherwise an exact StartPosition match, or -1 if none. For example, rewards [1-1,
    /// 2-10] put position 7 in bracket 2.
    /// </summary>
    public int CalcRewardBracket(int position) {
        for (int i = 0; i < _rewards.Count; i++) {
            Reward reward = _rewards[i];
            if (reward.EndPosition > 0 &&
                (position >= reward.StartPosition &&
                position <= reward.EndPosition)) {
                return (i + 1);
            }
            else if (reward.StartPosition == position)  {
                return (i + 1);
            }
        }

        return -1;
    }

}
