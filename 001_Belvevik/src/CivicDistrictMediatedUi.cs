using UnityEngine;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.View.Settlement.UI.API;

/// <summary>
/// The civic district of the settlement: its menu's workers button shows the workers overlay.
/// </summary>
public class CivicDistrictMediatedUi : DistrictMediatedUi
{
	private CivicDistrictMenu _menu;

	public override IDistrictMenu GetMenu()
	{
		return _menu;
	}

	public override string GetDistrictPanelId()
	{
		return "CivicPanel";
	}

	protected override string GetMenuId()
	{
		return "CivicDistrictMenu";
	}

	/// <summary>
	/// The mediator is made here, before the base Start asks it for the district's buildings.
	/// </summary>
	protected override void MenuLoaded(GameObject menuObject)
	{
		_menu = menuObject.GetComponent<CivicDistrictMenu>();
		_menu.SetupMenu(_DistrictId, (SettlementManager)FindObjectOfType(typeof(SettlementManager)));
		_menu.SetWorkerButtonHandler(OnPressWorkerButton);
		_mediator = new DistrictMediator(this);
	}

	private void OnPressWorkerButton()
	{
		_stateManager.ShowUI(_stateManager.InstantiateUI("DummyWorkerOverlay"));
	}
}
