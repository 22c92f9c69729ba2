/*
 * Connects a scouting screen to the scouting, kingdom-info and settlement services. The
 * constructor stores the screen and subscribes to the "SYNC" context event and to scout reports,
 * and OnDestroy removes the scout-report listener. Cost checks are asynchronous: UpdateScoutCost
 * requests the target's kingdom info, and the callback computes the scout cost and tells the
 * screen whether it is affordable. Incoming reports are filtered to the screen's target kingdom
 * before the screen is updated and the cost is checked again.
 */
namespace Belvevik.Kotr.View.WorldMap.Mediators
{
	using Belvevik.Kotr.Api;
	using Belvevik.Kotr.Context.Events;
	using Belvevik.Kotr.Model.KingdomInfo;
	using Belvevik.Kotr.Model.Scouting;
	using Belvevik.Kotr.Model.WorldMap;
	using Belvevik.Kotr.View.Mediators;
	using Belvevik.RoboPuppy;
	using System.Collections.Generic;

	public class ScoutingScreenMediator : BaseMediator
	{
		private ScoutingScreen _ui;

		public ScoutingScreenMediator(ScoutingScreen ui)
			: base()
		{
			_ui = ui;
			RegisterEvents();
		}

		public override void RegisterEvents()
		{
			base.RegisterEvents();
			// Each "SYNC" event recomputes affordability, because current resources may have
			// changed.
			AddContextHandler("SYNC", OnPotentialResourcesChanged);
			ScoutingService.RegisterScoutReportListener(OnScouted);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			ScoutingService.UnRegisterScoutReportListener(OnScouted);
		}

		private void OnPotentialResourcesChanged(Event evt)
		{
			UpdateScoutCost();
		}

		public void UpdateScoutCost()
		{
			KingdomInfoService.Request(_ui.TargetKingdomId, KingdomInfoReturned, true);
		}

		private void KingdomInfoReturned(string userId, KingdomInfo kingdomInfo)
		{
			int scoutCost = ScoutingService.GetScoutCost(kingdomInfo);
			int numHoursProtection = 25;

			_ui.UpdateCanAffordScout(scoutCost, SettlementService.GetCurrentResources(), numHoursProtection);
		}

		public void RequestOpponentLocation(string oppId)
		{
			KingdomInfoService.Request(oppId, (string userId, KingdomInfo oppInfo) =>
			{
				_ui.ShowOpponentOnWorldMap(oppInfo.Position);
			}, false);
		}

		private void OnScouted(ScoutReportData report)
		{
			// Reports for other kingdoms are ignored. Matching here is by target id, while
			// RefreshScoutInfo matches stored reports by target name.
			if (!report.TargetId.Equals(_ui.TargetKingdomId))
			{
				return;
			}
			_ui.SendScoutComplete();
			_ui.ScoutInfoUpdated(report);
			UpdateScoutCost();
		}

		public void ManualRefresh()
		{
			RefreshScoutInfo();
		}

        private void RefreshScoutInfo()
		{
			UpdateScoutCost();
			List<ScoutReportData> scouts = ScoutingService.GetScoutReports();
			if (scouts != null && scouts.Count > 0)
			{
				//Can we find this particular scout target in our queue?
				ScoutReportData machingScout = null;
				foreach (ScoutReportData data in scouts)
				{
					// The first report whose target name equals the screen's target name is used,
					// and the loop stops there.
					if (data.TargetName.Equals(_ui.TargetKingdomName))
					{
						machingScout = data;
						break;
					}
				}

				if (machingScout != null)
				{
					_ui.ScoutInfoUpdated(machingScout);
				}
			}
		}

		public void SendScout(string targetKingdomId)
		{
			ScoutingService.SendScout(targetKingdomId);
		}
	}
}
