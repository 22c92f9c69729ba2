using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.WorldMap;

namespace Belvevik.Kotr.View.WorldMap.UI.API
{
	public delegate void StartUpgrade();

	/// <summary>
	/// View side of the watch tower: shows its range around the kingdom and the next upgrade, and
	/// hands the start and speed-up presses to the mediator.
	/// </summary>
	public interface IWatchTowerUI
	{
		void AddCallbackForStartUpgrade(StartUpgrade callback);
		void AddCallbackForSpeedupUpgrade(StartUpgrade callback);
		void UpdatePositionRadius(MapPoint kingdomLocation, float r1);
		void UpdateUpgradeInfo(int currentLevel, float currentLeagues, int levelNew, float leaguesNew, long inprogressTime, float progress, IUpgradeQuery cost, Belvevik.Kotr.Model.Resources currentRes, int goldCost);
		void UpgradeStarted();
		void UpgradeCompleted();
		void ResetUI();
	}
}
