using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Platform;
using UnityEngine;
using RankingRow = Belvevik.Kotr.Model.Platform.RankingRow;

/// <summary>
/// Tournament variant: leaderboard data comes from tournament results, not RequestLeaderboard.
/// </summary>
public class TournamentRankingViewMediator : RankingViewMediator
{
	private TournamentRankingView _ui;
	private struct TournamentRequestData
	{
		public string tournamentId;

		public void Reset ()
		{
			tournamentId = string.Empty;
		}
	};

	private  TournamentRequestData _data;

	public TournamentRankingViewMediator(TournamentRankingView ui)
	{
		_ui = ui;
		// Clears the stored tournament id so no stale id is used before the first request.
		_data.Reset();
	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();
		LeaderboardsService.AddTournamentResponseHandler(OnGetTournamentsUpdate);
		LeaderboardsService.AddTournamentResultsResponseHandler(OnLeaderboardsUpdate);
		LeaderboardsService.AddTournamentUserRankingsResponseHandler(OnTournamentRankingsUpdate);
	}

	public override void RemoveEvents()
	{
		base.RemoveEvents();
		LeaderboardsService.RemoveTournamentResponseHandler(OnGetTournamentsUpdate);
		LeaderboardsService.RemoveTournamentResultsResponseHandler(OnLeaderboardsUpdate);
		LeaderboardsService.RemoveTournamentUserRankingsResponseHandler(OnTournamentRankingsUpdate);
	}

	/// <summary>
	/// Don't use this function.
	/// </summary>
	/// <param name="typeList"> Type list. </param>
	/// <param name="position"> Position. </param>
	/// <param name="count"> Number of Entities. </param>
	public override void RequestLeaderboard(List<LeaderboardType> typeList, int position = 0, int count = 50)
	{
		//Ignore and use RequestTournamentRankings.
	}

	/// <summary>
	/// Request user rankings at start to decide where to display data. If the user has no score then display the top three ranks.
	/// Otherwise display the users rank and two ranks above.
	/// </summary>
	/// <param name="tournamentId"> Tournament identifier. </param>
	public void RequestInitialTournamentRankings (string tournamentId)
	{
		// The id is held only until the user-ranking reply arrives and is reset after the
		// follow-up request.
		_data.tournamentId = tournamentId;
		LeaderboardsService.GetOurTournamentUserRanking (tournamentId, 0);
	}

	private void OnTournamentRankingsUpdate(TournamentRankings rankings, bool error)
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

		string ourAccountId = AccountsService.GetUserAccount().InstanceAccountId;
		int positionOnLeaderboard = 0;
		// A player missing from the rankings keeps position 0, which counts as having no position.
		if (rankings.Rankings.ContainsKey (ourAccountId)) {
			positionOnLeaderboard = rankings.Rankings [ourAccountId].Position;
		}

		_ui.HasPlayerPosition = positionOnLeaderboard > 0;

		//If players does not have a score we display the top tree.
		if (positionOnLeaderboard <= 3) {
			RequestTournamentRankings (_data.tournamentId, 0, _ui.DataSize);
		} else {
		//If the user has a score then display the 2 ranks above the player.
			RequestTournamentRankings (_data.tournamentId, Mathf.Max(positionOnLeaderboard - 3, 0), _ui.DataSize);
		}

		_data.Reset ();
	}

	public void RequestTournamentRankings (string tournamentId, int position, int count)
	{
		LeaderboardsService.GetTournamentResults (tournamentId, 0, position, count);
	}

	public override void RefreshData()
	{
		LeaderboardsService.GetTournaments();
	}

	private void OnGetTournamentsUpdate(Tournaments tournaments, bool error)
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

		_ui.OnTournamentsUpdate(tournaments);
	}

	protected override void OnLeaderboardsUpdate(LeaderboardData leaderboard, bool error)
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

		string ourAccountId = AccountsService.GetUserAccount().InstanceAccountId;
		// Stays -1 when the player is not in the returned page.
		int positionOnLeaderboard = -1;
		foreach (RankingRow result in leaderboard.tournament.Results)
		{
			if (result.Id.Equals(ourAccountId))
			{
				positionOnLeaderboard = result.Position;
			}
		}

		_ui.OnLeaderboardUpdate(leaderboard, positionOnLeaderboard);

		// Sends one kingdom info request per row; replies that arrive after RemoveEvents are
		// dropped by the Awake check.
		SendKingdomInfoRequests(leaderboard.tournament.Results);
	}

	private void SendKingdomInfoRequests(List<RankingRow> results)
	{
		foreach (RankingRow attribute in results)
		{
			KingdomInfoService.Request(attribute.Id, UpdateKingdomInfoForRow, false);
		}
	}

	private void UpdateKingdomInfoForRow(string userId, Belvevik.Kotr.Model.KingdomInfo.KingdomInfo info)
	{
		if (!Awake)
		{
			return;
		}

		_ui.UpdateKingdomInfoForRow(userId, info);
	}
}
