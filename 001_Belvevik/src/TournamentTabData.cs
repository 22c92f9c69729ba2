/*
 * Pairs a segment index with the tournament running mode for a tab.
 */
using Belvevik.Kotr.Api;

public struct TournamentTabData
{
	public int segmentIndex;
	public TournamentRunningMode runningMode;
}
