/*
 * Mediates between the attack screen and the game services. Attack requests from the screen become
 * CreateBattleEvent dispatches, while scout reports and SYNC events refresh the scout panel. Each
 * periodic tick re-renders the age of the last scout. The scout cost comes back asynchronously
 * through KingdomInfoService, so UpdateScoutCost only starts a request and KingdomInfoReturned
 * does the UI update. _reportTime is the shared state: OnScouted and RefreshScoutInfo set it, and
 * PeriodicUpdate reads it.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.Scouting;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Utility;

public class AttackPlayerScreenMediator : Belvevik.Kotr.View.Mediators.BaseMediator
{
    private AttackPlayerScreen _ui;
    private CustomDateTime _reportTime;
    
	public AttackPlayerScreenMediator(AttackPlayerScreen ui)
    {
        _ui = ui;
        // Removing before adding keeps the handler attached only once if this constructor runs
        // again for the same screen.
        _ui.OnAttack -= AttackDistricts;
        _ui.OnAttack += AttackDistricts;
		RegisterEvents();
    }

	public override void RegisterEvents()
	{
		base.RegisterEvents();

		AddContextHandler("SYNC", OnPotentialResourcesChanged);
		ScoutingService.RegisterScoutReportListener(OnScouted);
		AddContextHandler("CREATE_BATTLE_RESPONSE", HandleCreateBattleResponse);
	}

	public override void OnDestroy()
	{
        _ui.OnAttack -= AttackDistricts;
		base.OnDestroy ();
		ScoutingService.UnRegisterScoutReportListener(OnScouted);
	}
	
	public override void PeriodicUpdate()
	{
		base.PeriodicUpdate();
		if (_reportTime != null)
		{
            // Skipped until a report for this target has been seen, since _reportTime starts null.
            _ui.UpdateScoutTime(GetMillisecondsSinceLastScout(_reportTime.Ticks));	
		}
	}
	
	private long GetMillisecondsSinceLastScout(long ticks)
	{
		// DateTime ticks are 100 ns each, so the difference is divided by 10,000 ticks per
		// millisecond; a gap of 50,000,000 ticks yields 5000.
		return (KotrContext.Instance.DateTimeFactory.UtcNow.Ticks - ticks) / TimeSpan.TicksPerMillisecond;
	}

    private void HandleCreateBattleResponse(Event evt)
    {
        if (SettlementService != null && SettlementService.Shielded())
		{
			Dispatch(new SyncEvent());
		}
    }
	
	private void AttackDistricts(string targetKingdomId, List<string> targets, int withCommanderId, TravelPath path)
    {
        Dispatch(new CreateBattleEvent(targetKingdomId, withCommanderId, targets, path));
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
		// The chance is scaled to a percentage and truncated, so 0.257 becomes 25.
		int detectionChance = (int)(ScoutingService.GetScoutDetectionChance() * 100.0f);
		_ui.UpdateCanAffordScout(scoutCost, SettlementService.GetCurrentResources(), detectionChance);
	}
	
	private void OnScouted(ScoutReportData report)
	{
		// Reports for every target arrive here, so those for other kingdoms are ignored.
		if (!report.TargetId.Equals(_ui.TargetKingdomId))
		{
			return;
		}
		_ui.SendScoutComplete();
		_ui.ScoutInfoUpdated(report);
		_reportTime = report.ScoutTime;
		_ui.UpdateScoutTime(GetMillisecondsSinceLastScout(report.ScoutTime.Ticks));
		UpdateScoutCost();
	}

	public void ManualRefresh()
	{
		RefreshScoutInfo();
	}

    private void RefreshScoutInfo()
	{
		UpdateScoutCost();
		List<ScoutReportData> reports = ScoutingService.GetScoutReports();
		ScoutReportData report = null;
		// The first matching report in list order wins. If the list is null or empty, the UI is
		// not touched at all. If no report matches, ScoutInfoUpdated receives null and _reportTime
		// keeps its old value.
		if (reports != null && reports.Count > 0)
		{
			foreach (ScoutReportData thisReport in reports)
			{
                if (thisReport.TargetId.Equals(_ui.TargetKingdomId))
				{
					report = thisReport;
					break;
				}
			}
			
			if (report != null)
			{
				_reportTime = report.ScoutTime;
                _ui.UpdateScoutTime(GetMillisecondsSinceLastScout(_reportTime.Ticks));
			}
            _ui.ScoutInfoUpdated(report);
		}
	}
	
	public void SendScout(string targetKingdomId)
	{
		ScoutingService.SendScout(targetKingdomId);
	}
}
