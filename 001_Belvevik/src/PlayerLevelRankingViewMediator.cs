/*
 * Drives the player ranking view in two stages. RefreshData asks for the user's own rankings. When
 * those arrive, the player's position on the selected leaderboard decides whether to fetch the top
 * three entries first or go straight to a full page. Each leaderboard response is shown in the
 * view, and every row triggers a kingdom info request. After a top-three response, a second
 * request fetches the page near the player. The _topThreeRequestInProgress flag links the two
 * stages, and responses of any request type other than PLAYER are ignored.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.Info;

public class PlayerLevelRankingViewMediator : RankingViewMediator
{
	private PlayerLevelRankingView _ui;
	/// <summary>
	/// Player's position on the selected leaderboard: -1 before any ranking arrives and 0 when none
	/// was found.
	/// </summary>
	private int _playerPosition = -1;
	private bool _topThreeRequestInProgress = false;
	
	/// <summary>
	/// Single-type lists passed to RequestLeaderboard, one per tab.
	/// </summary>
	private List<LeaderboardType> _battleList = new List<LeaderboardType> {LeaderboardType.BATTLE_RATING};
	private List<LeaderboardType> _economyList = new List<LeaderboardType> {LeaderboardType.ECONOMY};
	private List<LeaderboardType> _killsList = new List<LeaderboardType> {LeaderboardType.KILLS};
	private List<LeaderboardType> _militaryList = new List<LeaderboardType> {LeaderboardType.MILITARY};
	
	public PlayerLevelRankingViewMediator(PlayerLevelRankingView ui)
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
		RequestUserRankings();
	}
	
	private void OnUserRankingsUpdate(UserRanking userRanking, bool error)
	{
		if (error)
		{
			_ui.ResetViewOnError();
			return;
		}
		
		// This widget only expects to receive level requests
		if (userRanking.RequestType != LeaderboardRequestType.PLAYER)
		{
			return;
		}
		
		if (!string.IsNullOrEmpty(SettlementService.GetOurAllianceId()))
		{
			// Alliance info is requested only when the player belongs to an alliance.
			AllianceInfoService.Request(SettlementService.GetOurAllianceId(), OnNewAllianceInfoReceived, false);
		}		
		_ui.OnNewUserRanking(userRanking, SettlementService.GetKingdomName(), SettlementService.GetLevel());
		
		// Take the user's position from the user ranking of the selected leaderboard type.
		LeaderboardType selectedType = _ui.GetSelectedLeaderboardType();
		// Stays 0 if the selected type matches none of the four branches; each branch takes the
		// first entry of that type's list.
		_playerPosition = 0;
		if (selectedType == LeaderboardType.BATTLE_RATING)
		{
			_playerPosition = userRanking.BattleRating[0].Position;
		}
		else if (selectedType == LeaderboardType.ECONOMY)
		{
			_playerPosition = userRanking.Economy[0].Position;
		}
		else if (selectedType ==  LeaderboardType.MILITARY)
		{
			_playerPosition = userRanking.Military[0].Position;
		}
		else if (selectedType == LeaderboardType.KILLS)
		{
			_playerPosition = userRanking.Kills[0].Position;
		}

		// Now that we have the user's position, we will request the top 3 players
		if (_playerPosition > 0)
		{
			_topThreeRequestInProgress = true;
			// The flag tells OnLeaderboardsUpdate that the next response holds the top three and
			// that a second request must follow it.
			RequestLeaderboardBySelectedTab(0, 3);
		}
		else
		{
			// if we couldn't find the user's rank, we will load regular leaderboard data.
			RequestLeaderboardBySelectedTab(0, _ui.DataSize);
		}
		
	}
	
	public void GetMoreLeaderboardData(int position, int count)
	{
		// The position becomes an offset by subtracting one; e.g. position 51 requests from offset
		// 50.
		RequestLeaderboardBySelectedTab(position -1, count);
	}

	public void RequestUserRankings()
	{		
		// The first argument is true in MY_LEVEL view mode; the filter is REALM when the realm
		// option is selected and INSTANCE otherwise.
		LeaderboardsService.GetUserRankings(_ui.ViewMode == LeaderboardsScreen.CurrentViewMode.MY_LEVEL, _ui.GetSelectWidget().IsRealmSelected ? LeaderboardFilterType.REALM : LeaderboardFilterType.INSTANCE);
	}
	
	public void RequestLeaderboardBySelectedTab(int position = 0, int count = 50)
	{
		if (_ui.GetSelectWidget().IsEconomyTabSelected)
		{
			RequestLeaderboard(_economyList, position, count);
		}
		else if (_ui.GetSelectWidget().IsMilitaryTabSelected)
		{
			RequestLeaderboard(_militaryList, position, count);
		}
		else if (_ui.GetSelectWidget().IsKillsTabSelected)
		{
			RequestLeaderboard(_killsList, position, count);
		}
		else
		{
			RequestLeaderboard(_battleList, position, count);
		}
	}
	
	public override void RequestLeaderboard(List<LeaderboardType> typeList, int position = 0, int count = 50)
	{
		LeaderboardFilterType filter = _ui.GetSelectWidget().IsRealmSelected ? LeaderboardFilterType.REALM : LeaderboardFilterType.INSTANCE;
		LeaderboardType currentDisplayType = LeaderboardType.BATTLE_RATING;
		
		if (_ui.GetSelectWidget().IsEconomyTabSelected)
		{
			currentDisplayType = LeaderboardType.ECONOMY;
		}
		else if (_ui.GetSelectWidget().IsMilitaryTabSelected)
		{
			currentDisplayType = LeaderboardType.MILITARY;
		}
		else if (_ui.GetSelectWidget().IsKillsTabSelected)
		{
			currentDisplayType = LeaderboardType.KILLS;
		}

		// The passed type list, not the selected tab, decides what is requested; the realm input
		// id is mapped through RealmIdToServerId.
		LeaderboardsService.GetLeaderboard(typeList, LeaderboardRequestType.PLAYER, RealmIdToServerId(_ui.GetRealmInputId()), filter, _ui.ViewMode == LeaderboardsScreen.CurrentViewMode.MY_LEVEL, position, count);
	}
	
	protected override void OnLeaderboardsUpdate(LeaderboardData leaderboard, bool error)
	{
		if (error)
		{
			_ui.ResetViewOnError();
			return;
		}
		
		if (leaderboard.requestType != LeaderboardRequestType.PLAYER)
		{
			return;
		}
		
		LeaderboardEntry rankings = null;
		
		if (_ui.GetSelectWidget().IsBattleTabSelected)
		{
			// Entries are keyed by the lower-case name of the leaderboard type.
			rankings = leaderboard.Leaderboard.LeaderboardEntries[LeaderboardType.BATTLE_RATING.ToString().ToLower()];
		}
		else if (_ui.GetSelectWidget().IsEconomyTabSelected)
		{
			rankings = leaderboard.Leaderboard.LeaderboardEntries[LeaderboardType.ECONOMY.ToString().ToLower()];
		}
		else if (_ui.GetSelectWidget().IsMilitaryTabSelected)
		{
			rankings = leaderboard.Leaderboard.LeaderboardEntries[LeaderboardType.MILITARY.ToString().ToLower()];
		}
		else if (_ui.GetSelectWidget().IsKillsTabSelected)
		{
			rankings = leaderboard.Leaderboard.LeaderboardEntries[LeaderboardType.KILLS.ToString().ToLower()];
		}
		
		if (rankings.Rankings.Count == 0)
		{
			// With no rankings, TimeRemaining times 1000 and the cooldown go to the select widget,
			// and the leaderboard state is reset.
			_ui.GetSelectWidget().SetTimeRemaining(rankings.TimeRemaining * 1000L, rankings.Cooldown);
			_ui.ResetLeaderboardState();
			return;
		}
		
		// Stays -1 when the user is not in this set of rankings.
		int userPosition = -1;
		string userId = SettlementService.GetUserId();
		
		if (rankings.RankingDict.ContainsKey(userId))
		{
			userPosition = rankings.RankingDict[userId].Position;
		}
		
		_ui.OnLeaderboardUpdate(leaderboard, userPosition);
		foreach (RankingRow rankingRow in rankings.Rankings)
		{
			KingdomInfoService.Request(rankingRow.Id, UpdateKingdomInfoForRow, false);
		}

		if (_topThreeRequestInProgress)
		{
			_topThreeRequestInProgress = false;
			
			// If request is just top 3, trim the results to hide the redundant info (ie: the rankings above the player position)
			int startingPosition = UnityEngine.Mathf.Max(_playerPosition - 3, 3);
			RequestLeaderboardBySelectedTab(startingPosition, _ui.DataSize);
		}
		else
		{
			_ui.ResetView();
		}
	}
	
	private void UpdateKingdomInfoForRow(string userId, KingdomInfo info)
	{
		// Kingdom and alliance info can arrive after the mediator is no longer awake, and is
		// dropped then.
		if (!Awake)
		{
			return;
		}
		_ui.UpdateKingdomInfoForRow(userId, info);
	}
	
	private void OnNewAllianceInfoReceived(string userId, AllianceInfo info)
	{
		if (!Awake)
		{
			return;
		}
		
		_ui.OnNewAllianceInfoReceived(userId, info);
	}
}
