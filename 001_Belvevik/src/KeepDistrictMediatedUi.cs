using UnityEngine;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.View.Settlement.UI.API;

/// <summary>
/// The keep district of the settlement: its menu's recruit button opens the military screen.
/// </summary>
public class KeepDistrictMediatedUi : DistrictMediatedUi
{
	private KeepDistrictMenu _menu;

	public override IDistrictMenu GetMenu()
	{
		return _menu;
	}

	public override string GetDistrictPanelId()
	{
		return "KeepPanel";
	}

	protected override string GetMenuId()
	{
		return "KeepDistrictMenu";
	}

	/// <summary>
	/// The mediator is made here, before the base Start asks it for the district's buildings.
	/// </summary>
	protected override void MenuLoaded(GameObject menuObject)
	{
		_menu = menuObject.GetComponent<KeepDistrictMenu>();
		_menu.SetupMenu(_DistrictId, (SettlementManager)FindObjectOfType(typeof(SettlementManager)));
		_menu.SetRecruitButtonHandler(OnPressRecruitButton);
		_mediator = new DistrictMediator(this);
	}

	private void OnPressRecruitButton()
	{
		_stateManager.ShowUI(_stateManager.InstantiateUI("MilitaryScreen"));
	}
}
