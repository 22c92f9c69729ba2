/*
 * Gets the alliance leaderboard a page at a time and fills in each listed alliance's details.
 * RefreshData asks for the first page, sized by the view's DataSize, and GetMoreLeaderboardData
 * asks for later pages. The reply arrives in OnLeaderboardsUpdate, which finds the battle-rating
 * entry and the player's alliance position and hands both to the view. It then requests info for
 * each ranked alliance. Each answer reaches the view through UpdateAllianceInfoForRow, unless
 * Awake has become false by then.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.Platform;

/// <summary>
/// Alliance leaderboard view: it requests the alliances ranked by battle score with their shrine
/// scores, then each listed alliance's info for its row.
/// </summary>
public class AlliancesRankingViewMediator : RankingViewMediator
{
	private AlliancesRankingView _ui;

	private List<LeaderboardType> _allianceList = new List<LeaderboardType> {LeaderboardType.BATTLE_RATING, LeaderboardType.SHRINES_CAPTURED};

	public AlliancesRankingViewMediator(AlliancesRankingView ui)
	{
		_ui = ui;
	}

	public override void RefreshData()
	{
		RequestLeaderboard(_allianceList, 0, _ui.DataSize);
	}

	public void GetMoreLeaderboardData(int position, int count)
	{
		// Positions start at 1 but request offsets start at 0.
		RequestLeaderboard(_allianceList, position - 1, count);
	}

	public override void RequestLeaderboard(List<LeaderboardType> typeList, int position = 0, int count = 50)
	{
		LeaderboardsService.GetLeaderboard(typeList, LeaderboardRequestType.ALLIANCE, LeaderboardFilterType.INSTANCE, false, position, count);
	}

	protected override void OnLeaderboardsUpdate(LeaderboardData leaderboard, bool error)
	{
		if (error)
		{
			_ui.ResetViewOnError();
			return;
		}

		// Replies that are not of the ALLIANCE request type are left alone.
		if (leaderboard.requestType != LeaderboardRequestType.ALLIANCE)
		{
			return;
		}

		LeaderboardEntry battle;
		// The key is the enum name in lower case, "battle_rating". Without that entry the view is
		// only put back in its idle state.
		if (!leaderboard.Leaderboard.LeaderboardEntries.TryGetValue(LeaderboardType.BATTLE_RATING.ToString().ToLower(), out battle))
		{
			_ui.ResetLeaderboardState();
			return;
		}

		// Stays -1 when the player has no alliance or it is not on this page.
		int ourPosition = -1;
		string ourAllianceId = SettlementService.GetOurAllianceId();
		if (!string.IsNullOrEmpty(ourAllianceId) && battle.RankingDict.ContainsKey(ourAllianceId))
		{
			ourPosition = battle.RankingDict[ourAllianceId].Position;
		}

		_ui.OnLeaderboardUpdate(leaderboard, ourPosition);
		foreach (RankingRow row in battle.Rankings)
		{
			AllianceInfoService.Request(row.Id, UpdateAllianceInfoForRow, false);
		}
	}

	private void UpdateAllianceInfoForRow(string allianceId, AllianceInfo info)
	{
		if (!Awake)
		{
			return;
		}
		_ui.UpdateAllianceInfoForRow(allianceId, info, 0);
	}
}
