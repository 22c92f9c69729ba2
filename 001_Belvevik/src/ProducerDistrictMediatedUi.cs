using UnityEngine;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.View.Settlement.UI.API;

/// <summary>
/// A producer district of the settlement (food, timber, stone or ore): its menu shows what the
/// district has produced, and its collect button harvests it.
/// </summary>
public class ProducerDistrictMediatedUi : DistrictMediatedUi
{
	private ProducerDistrictMenu _menu;

	public override IDistrictMenu GetMenu()
	{
		return _menu;
	}

	public override string GetDistrictPanelId()
	{
		return "SettlementPulloutPanel";
	}

	protected override string GetMenuId()
	{
		return "ProducerDistrictMenu";
	}

	/// <summary>
	/// The mediator is made here, before the base Start asks it for the district's buildings.
	/// </summary>
	protected override void MenuLoaded(GameObject menuObject)
	{
		_menu = menuObject.GetComponent<ProducerDistrictMenu>();
		_menu.SetupMenu(_DistrictId, (SettlementManager)FindObjectOfType(typeof(SettlementManager)));
		_mediator = new ProducerDistrictMediator(this, _menu);
	}
}
