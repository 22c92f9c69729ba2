/*
 * Links the realm map's gate display to WorldMapService. Gates are grouped by compass side. A
 * side's two gates show as open when the region one step away in that direction is in the
 * open-regions list, and the same offsets map a gate to its target region. GoThroughPortal
 * requests the target region's static grid. The "GET_STATIC_GRID_RESPONSE" event then reports the
 * realm change to the UI and recomputes the gates, while "GET_GRID_RESPONSE" repositions the table
 * background and recomputes them.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class RealmGatesMediator : BaseMediator 
{
	private RealmGateManager _ui;
	/// <summary>
	/// Step between neighbouring regions: north is Y minus this value, south is Y plus, east is X
	/// plus and west is X minus.
	/// </summary>
	private int _regionSize = 1; //used to see if we are 1 region away

	public RealmGatesMediator(RealmGateManager ui)
		: base()
	{
		_ui = ui;
		RegisterEvents();
		RefreshGates();

		//its possible that the realm map is landing here initially
		string commandZoom = (string)ClientSingleton.Instance.TransitionManager.GetSceneArg("command");
		if (WorldMapManager.SHOW_HOME_CMD.Equals(commandZoom))
		{
			Belvevik.Kotr.Model.WorldMap.MapPoint realmPoint = WorldMapService.GetStaticGrid().Region;
			if (realmPoint == WorldMapService.GetOurRegion())
			{
				_ui.UpdateTableBgPosition(realmPoint);
			}
		}
	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();
		AddContextHandler("GET_STATIC_GRID_RESPONSE", HandleGetStaticGridResponse);
		AddContextHandler("GET_GRID_RESPONSE", HandleGetGridResponse);
	}

	private List<Belvevik.Kotr.Model.WorldMap.MapPoint> GetOpenRegions()
	{
		return WorldMapService.GetOpenRegions();
	}

	public void GoThroughPortal(Belvevik.Kotr.Model.WorldMap.MapPoint realmPoint)
	{
		// Only open regions can be entered. Otherwise a localized confirm-only alert is shown and
		// nothing is requested.
		if (GetOpenRegions().Contains(realmPoint))
		{
			Logger.LogUi(LogLevel.INFO, string.Format("Getting static grid for region {0}", realmPoint.ToString()));
			_ui.StartingChangingRealm();
			// The realm change completes asynchronously, in HandleGetStaticGridResponse.
			WorldMapService.RequestStaticGrid(realmPoint);
		}
		else
		{
			Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("realm_not_open_title"),
					L10NUtils.Localize("realm_not_open"));
		}
	}



	/// <summary>
	/// Example: with the current region at (3, 5), GateN1 or GateN2 leads to (3, 4), and GateE1 or
	/// GateE2 leads to (4, 5). Any other value, including None, is logged as an error and returns
	/// null.
	/// </summary>
	public Belvevik.Kotr.Model.WorldMap.MapPoint GetRegionLedToFrom(RealmGateManager.RealmPortals gate)
	{
		Belvevik.Kotr.Model.WorldMap.MapPoint currentRealm = WorldMapService.GetStaticGrid().Region;
		if (gate == RealmGateManager.RealmPortals.GateN1 || gate == RealmGateManager.RealmPortals.GateN2)
		{
			return new Belvevik.Kotr.Model.WorldMap.MapPoint(currentRealm.X, currentRealm.Y - _regionSize);
		}
		else if (gate == RealmGateManager.RealmPortals.GateS1 || gate == RealmGateManager.RealmPortals.GateS2)
		{
			return new Belvevik.Kotr.Model.WorldMap.MapPoint(currentRealm.X, currentRealm.Y + _regionSize);
		}
		else if (gate == RealmGateManager.RealmPortals.GateE1 || gate == RealmGateManager.RealmPortals.GateE2)
		{
			return new Belvevik.Kotr.Model.WorldMap.MapPoint(currentRealm.X + _regionSize, currentRealm.Y);
		}
		else if (gate == RealmGateManager.RealmPortals.GateW1 || gate == RealmGateManager.RealmPortals.GateW2)
		{
			return new Belvevik.Kotr.Model.WorldMap.MapPoint(currentRealm.X - _regionSize, currentRealm.Y);
		}
		Logger.LogUi(LogLevel.ERROR, "REalmGatesMediator:GetRegionLedToFrom gateproblem");
		return null;
	}

	private void HandleGetStaticGridResponse(Event evt)
	{
		RefreshAll();
	}

	private void RefreshAll()
	{
		Belvevik.Kotr.Model.WorldMap.MapPoint realmPoint = WorldMapService.GetStaticGrid().Region;
		// The realm is flagged as ours when the static grid's region equals our region, and
		// RealmPortals.None is passed as the entry gate.
		bool ourRealm = realmPoint == WorldMapService.GetOurRegion();
		_ui.OnRealmChanged(realmPoint, ourRealm, RealmGateManager.RealmPortals.None);
		RefreshGates();
	}

	public void RefreshGates()
	{
		List<Belvevik.Kotr.Model.WorldMap.MapPoint> opens = GetOpenRegions();
		// Without a static grid there is no current region, so the gate display is left unchanged.
		if(WorldMapService.GetStaticGrid() == null) return;
		Belvevik.Kotr.Model.WorldMap.MapPoint currentRealm = WorldMapService.GetStaticGrid().Region;
		RealmGateManager.RealmPortals opennessMask = RealmGateManager.RealmPortals.None;
		// Each side is checked by looking up the neighbouring region in the open list, and a match
		// sets both of that side's gate flags in the mask. For example, if only (3, 4) is open
		// around (3, 5), only GateN1 and GateN2 are set.
		bool n = opens.IndexOf(new Belvevik.Kotr.Model.WorldMap.MapPoint(currentRealm.X, currentRealm.Y - _regionSize)) != -1;
		bool s = opens.IndexOf(new Belvevik.Kotr.Model.WorldMap.MapPoint(currentRealm.X, currentRealm.Y + _regionSize)) != -1;
		bool e = opens.IndexOf(new Belvevik.Kotr.Model.WorldMap.MapPoint(currentRealm.X + _regionSize, currentRealm.Y)) != -1;
		bool w = opens.IndexOf(new Belvevik.Kotr.Model.WorldMap.MapPoint(currentRealm.X - _regionSize, currentRealm.Y)) != -1;
		if (n) opennessMask |= RealmGateManager.RealmPortals.GateN1 | RealmGateManager.RealmPortals.GateN2;
		if (s) opennessMask |= RealmGateManager.RealmPortals.GateS1 | RealmGateManager.RealmPortals.GateS2;
		if (e) opennessMask |= RealmGateManager.RealmPortals.GateE1 | RealmGateManager.RealmPortals.GateE2;
		if (w) opennessMask |= RealmGateManager.RealmPortals.GateW1 | RealmGateManager.RealmPortals.GateW2;
		_ui.ShowGatesAsOpen(opennessMask);
	}

	private void HandleGetGridResponse(Event evt)
	{
		_ui.UpdateTableBgPosition(WorldMapService.GetStaticGrid().Region);
		RefreshGates();
	}

	public bool IsHomeRegion(Belvevik.Kotr.Model.WorldMap.MapPoint region)
	{
		return region == WorldMapService.GetOurRegion();
	} 

	private Belvevik.Kotr.Model.WorldMap.MapPoint GetRegionUpperLeft()
	{
		return WorldMapService.GetStaticGrid().BoundsUpperLeft;
	}

	private Belvevik.Kotr.Model.WorldMap.MapPoint GetRegionLowerRight()
	{
		return WorldMapService.GetStaticGrid().BoundsLowerRight;
	}
}
