/*
 * Declares the tournament reply callbacks and the tournament enums. Each callback receives a
 * payload plus an error flag, so a handler should check the flag before using the payload.
 */
#region

using Belvevik.Kotr.Model.Platform;

#endregion

namespace Belvevik.Kotr.Api {
    public delegate void UserRankingsResponseHandler(UserRanking userRanking, bool error);

    public delegate void TournamentUserRankingsResponseHandler(TournamentRankings rankings, bool error);

    public delegate void TournamentsResponseHandler(Tournaments tournaments, bool error);

    public delegate void TournamentResultsResponseHandler(LeaderboardData tournament, bool error);

    public enum TournamentSegmentType
    {
        GLOBAL,
        BANDING,
        SINGLE
    }

    /// <summary>
    /// Gives the phase a tournament is in: still running, finished, or announcing its results.
    /// </summary>
    public enum TournamentRunningMode
    {
        RUNNING,
        FINISHED,
        ANNOUNCING
    }
}
