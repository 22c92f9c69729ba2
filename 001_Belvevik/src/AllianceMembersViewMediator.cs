using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.Platform;

/// <summary>
/// Alliance members view: it requests the alliance's info, then its members' battle rankings, then
/// each member's kingdom info for the names and levels of the rows.
/// </summary>
public class AllianceMembersViewMediator : RankingViewMediator
{
	private AllianceMembersView _ui;
	private AllianceInfo _allianceInfo;

	public AllianceMembersViewMediator(AllianceMembersView ui)
	{
		_ui = ui;
	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();
		LeaderboardsService.AddUserRankingsReponseHandler(OnUserRankingsUpdate);
	}

	public override void RemoveEvents()
	{
		base.RemoveEvents();
		LeaderboardsService.RemoveUserRankingsReponseHandler(OnUserRankingsUpdate);
	}

	public override void RefreshData()
	{
		AllianceInfoService.Request(_ui.AllianceToViewId, OnAllianceInfoReceived, false);
	}

	/// <summary>
	/// Every member is listed at once, so there is no further page to fetch; the view is only put
	/// back in its idle state.
	/// </summary>
	public void GetMoreLeaderboardData(int position, int count)
	{
		_ui.ResetLeaderboardState();
	}

	public override void RequestLeaderboard(List<LeaderboardType> typeList, int position = 0, int count = 50)
	{
		LeaderboardsService.GetAllianceRankings(_ui.AllianceMembers);
	}

	protected override void OnLeaderboardsUpdate(LeaderboardData leaderboard, bool error)
	{
	}

	private void OnAllianceInfoReceived(string allianceId, AllianceInfo info)
	{
		if (!Awake)
		{
			return;
		}
		_allianceInfo = info;
		_ui.LatestAllianceInfoUpdate(allianceId, info);
		if (info == null || info.Members.Count == 0)
		{
			_ui.ResetLeaderboardState();
			return;
		}
		RequestLeaderboard(null);
	}

	private void OnUserRankingsUpdate(UserRanking userRanking, bool error)
	{
		if (!Awake)
		{
			return;
		}
		if (error)
		{
			_ui.ResetViewOnError();
			return;
		}

		List<RankingRow> rows = new List<RankingRow>(userRanking.BattleRating);
		rows.Sort((a, b) => b.Score.CompareTo(a.Score));
		int ourPosition = -1;
		string userId = SettlementService.GetUserId();
		foreach (RankingRow row in rows)
		{
			if (row.Id == userId)
			{
				ourPosition = row.Position;
			}
		}
		_ui.OnBattleRankingsReceived(rows, ourPosition);
		foreach (RankingRow row in rows)
		{
			KingdomInfoService.Request(row.Id, UpdateKingdomInfoForRow, false);
			_ui.UpdateAllianceInfoForRow(row.Id, _allianceInfo);
		}
	}

	private void UpdateKingdomInfoForRow(string userId, KingdomInfo info)
	{
		if (!Awake)
		{
			return;
		}
		_ui.UpdateKingdomInfoForRow(userId, info);
	}
}
