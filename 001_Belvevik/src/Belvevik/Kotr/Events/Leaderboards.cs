/*
 * Static relay that lets listeners subscribe to leaderboard view-mode changes and lets any caller
 * broadcast a new mode to all of them.
 */
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Events
{
	internal class Leaderboards
	{
		public delegate void OnViewModeChanged(LeaderboardsScreen.CurrentViewMode viewMode);
		
		private static OnViewModeChanged _onViewModeChanged;
		
		public static event OnViewModeChanged OnViewModeChangedDelegate
		{
			add { _onViewModeChanged += value; }
			remove { _onViewModeChanged -= value; }
		}
		
		public static void TriggerOnViewModeChanged(LeaderboardsScreen.CurrentViewMode viewMode)
		{
			// With no subscribers the delegate is null, so triggering does nothing.
			if(_onViewModeChanged!=null)
			{
				_onViewModeChanged(viewMode);
			}
		}
	}
}
