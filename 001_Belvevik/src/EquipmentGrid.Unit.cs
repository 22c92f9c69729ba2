using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Kotr.View.Shared.Mil2;

/// <summary>
/// Filling the grid for a unit: one button row per equipment type, the i-th button holding the
/// item of level i + 1.
/// </summary>
public partial class EquipmentGrid
{
	/// <summary>
	/// Shows the unit's equipment; buttons past the end of a type's list are hidden. An item can
	/// be researched (upgradeable) when it is locked and its prerequisite is unlocked.
	/// </summary>
	private void UpdateUnitId(int newUnitId)
	{
		_unitId = newUnitId;
		EquipmentGridMediator mediator = _mediator as EquipmentGridMediator;
		MaxEquipmentWeightForUnit = mediator.GetMaxEquipmentWeightForUnit(_unitId);
		_equipmentBeingShown.Clear();

		FillButtons(_weaponButtons, mediator.GetEquipmentForTroop(_unitId, EquipmentType.WEAPON), _currentlyEquippedWeapon);
		FillButtons(_armourButtons, mediator.GetEquipmentForTroop(_unitId, EquipmentType.ARMOUR), _currentlyEquippedArmour);
		FillButtons(_shieldButtons, mediator.GetEquipmentForTroop(_unitId, EquipmentType.SHIELD), _currentlyEquippedShield);
		FillButtons(_bagButtons, mediator.GetEquipmentForTroop(_unitId, EquipmentType.BAG), _currentlyEquippedBag);
	}

	private void FillButtons(EquipmentStatusButton[] buttons, List<Equipment> equipmentList, int equippedId)
	{
		EquipmentGridMediator mediator = _mediator as EquipmentGridMediator;
		for (int i = 0; i < MAX_UPGRADES; i++)
		{
			bool visible = i < equipmentList.Count;
			buttons[i].gameObject.SetActive(visible);
			if (!visible)
			{
				continue;
			}
			Equipment equipment = equipmentList[i];
			bool unlocked = IsInUnlocked(equipment.Id);
			bool upgradeable = !unlocked && IsInUnlocked(equipment.PreReqId);
			buttons[i].SetData(equipment, i + 1, unlocked, mediator.IsEquipmentResearching(equipment.Id), upgradeable, Equipping, equipment.Id == equippedId);
			_equipmentBeingShown.Add(equipment.Id);
		}
	}

	private bool IsInUnlocked(int equipmentId)
	{
		return _unlockedEquipment != null && System.Array.IndexOf(_unlockedEquipment, equipmentId) >= 0;
	}
}
