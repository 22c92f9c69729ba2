/*
 * Contract for a path search between two map points, with settings for heuristic formula, diagonal
 * moves, tie-breaking, search limits and debug output, plus a stop request.
 */
using Belvevik.Kotr.Model.WorldMap;

internal interface IPathFinder
{
	bool Stopped { get; }
	HeuristicFormula Formula { get; set; }
	bool Diagonals { get; set; }
	bool HeavyDiagonals { get; set; }
	int HeuristicEstimate { get; set; }
	bool PunishChangeDirection { get; set; }
	bool TieBreaker { get; set; }
	int QuickFindAndOptimizeLimit { get; set; }
	int MaxToFindLimit { get; set; }
	bool DebugProgress { get; set; }
	bool DebugFoundPath { get; set; }

	void FindPathStop();
	PathFinderResult FindPath(MapPoint start, MapPoint end);
}
