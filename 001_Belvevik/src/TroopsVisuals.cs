using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using Resources = Belvevik.Kotr.Model.Resources;

/// <summary>
/// A troop's card: name, stats, the levels of its four equipment slots with a manage button, its
/// recruit cost and the warning that better equipment can be researched. Which of the last three
/// groups show is set by ShowEquipmentAndCosts.
/// </summary>
public class TroopsVisuals : MonoBehaviour
{
	[SerializeField]
	private UILabel _nameLabel;
	[SerializeField]
	private UILabel _countLabel;
	[SerializeField]
	private StatsInfo _stats;
	[SerializeField]
	private GameObject _equipmentGroup;
	[SerializeField]
	private UILabel _weaponLevel;
	[SerializeField]
	private UILabel _armourLevel;
	[SerializeField]
	private UILabel _shieldLevel;
	[SerializeField]
	private UILabel _bagLevel;
	[SerializeField]
	private UIEventListener _manageEquipmentButton;
	[SerializeField]
	private ResourcesWidget _costs;
	[SerializeField]
	private GameObject _upgradeWarning;
	[SerializeField]
	private GameObject _overlay;

	private bool _showUpgradeWarning;

	public void ShowEquipmentAndCosts(bool showEquipment, bool showCosts, bool showUpgradeWarning)
	{
		_equipmentGroup.SetActive(showEquipment);
		_costs.gameObject.SetActive(showCosts);
		_showUpgradeWarning = showUpgradeWarning;
		_upgradeWarning.SetActive(false);
	}

	public void SubscribeToManageEquipmentClick(UIEventListener.VoidDelegate callback)
	{
		_manageEquipmentButton.onClick -= callback;
		_manageEquipmentButton.onClick += callback;
	}

	/// <summary>
	/// Shows the troop with its stats and cost; count is shown when above zero. The upgrade
	/// warning shows for a locked troop when warnings are on.
	/// </summary>
	public void SetData(int unitId, UnitStats stats, UnitSpec spec, bool unlocked, int count = 0)
	{
		_nameLabel.text = L10NUtils.Localize("unit_TRINITY_UNIT_short_" + unitId);
		_countLabel.text = count > 0 ? L10NUtils.LocalizeNumber(count) : string.Empty;
		SetStats(stats);
		_costs.SetCosts(new ResourceBundle(spec.SilverCost, spec.FoodCost, 0, spec.TimberCost, spec.OreCost, 0), false);
		_upgradeWarning.SetActive(_showUpgradeWarning && !unlocked);
	}

	public void SetStats(UnitStats stats)
	{
		_stats.SetAllTroops(stats);
	}

	public void SetEquipmentData(int weaponLevel, int armourLevel, int shieldLevel, int bagLevel)
	{
		_weaponLevel.text = L10NUtils.LocalizeNumber(weaponLevel);
		_armourLevel.text = L10NUtils.LocalizeNumber(armourLevel);
		_shieldLevel.text = L10NUtils.LocalizeNumber(shieldLevel);
		_bagLevel.text = L10NUtils.LocalizeNumber(bagLevel);
	}

	public void OverrideOverlayPosition(int x, int y)
	{
		_overlay.transform.localPosition = new Vector3(x, y, 0f);
	}
}
