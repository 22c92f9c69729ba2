using Belvevik.Kotr.Model;

/// <summary>
/// One row of the equipment grid: the weapon, armour, shield and bag of one level. A value type,
/// so a changed copy must be stored back into the list it came from.
/// </summary>
public struct EquipmentButtonRowData
{
	public int level;
	public EquipmentButtonData weaponData;
	public EquipmentButtonData armourData;
	public EquipmentButtonData shieldData;
	public EquipmentButtonData bagData;

	public void ResetTint()
	{
		weaponData.doTint = false;
		armourData.doTint = false;
		shieldData.doTint = false;
		bagData.doTint = false;
	}

	/// <summary>
	/// Selects the cell of the given type and clears the others.
	/// </summary>
	public void SetSelectedResearch(EquipmentType type)
	{
		weaponData.selected = type == EquipmentType.WEAPON;
		armourData.selected = type == EquipmentType.ARMOUR;
		shieldData.selected = type == EquipmentType.SHIELD;
		bagData.selected = type == EquipmentType.BAG;
	}

	public void UnselectResearch()
	{
		weaponData.selected = false;
		armourData.selected = false;
		shieldData.selected = false;
		bagData.selected = false;
	}

	public bool Contains(int equipmentId)
	{
		return IsEquipment(weaponData, equipmentId) || IsEquipment(armourData, equipmentId)
			|| IsEquipment(shieldData, equipmentId) || IsEquipment(bagData, equipmentId);
	}

	/// <summary>
	/// Selects the cell holding equipmentId and clears the rest.
	/// </summary>
	public void RadioSelectButtons(int equipmentId)
	{
		weaponData.selected = IsEquipment(weaponData, equipmentId);
		armourData.selected = IsEquipment(armourData, equipmentId);
		shieldData.selected = IsEquipment(shieldData, equipmentId);
		bagData.selected = IsEquipment(bagData, equipmentId);
	}

	/// <summary>
	/// Marks the cell of the given type as equipped or not; the other types are left alone.
	/// </summary>
	public void SetEquipButtons(EquipmentType type, bool equipped)
	{
		switch (type)
		{
			case EquipmentType.WEAPON:
				weaponData.equipped = equipped;
				break;
			case EquipmentType.ARMOUR:
				armourData.equipped = equipped;
				break;
			case EquipmentType.SHIELD:
				shieldData.equipped = equipped;
				break;
			case EquipmentType.BAG:
				bagData.equipped = equipped;
				break;
		}
	}

	private static bool IsEquipment(EquipmentButtonData data, int equipmentId)
	{
		return data.visible && data.equipment != null && data.equipment.Id == equipmentId;
	}
}
