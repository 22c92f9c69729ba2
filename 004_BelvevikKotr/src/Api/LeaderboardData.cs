/*
 * Holds a leaderboard, a tournament and the request type that fetched them, as public fields that
 * start unset.
 */
namespace Belvevik.Kotr.Api
{
	using Belvevik.Kotr.Model.Platform;

	public class LeaderboardData
	{
		public Belvevik.Kotr.Model.Platform.Leaderboard Leaderboard;

		public Belvevik.Kotr.Model.Platform.Tournament tournament;

		public LeaderboardRequestType requestType;

		public LeaderboardData()
		{
		}
	}
}
