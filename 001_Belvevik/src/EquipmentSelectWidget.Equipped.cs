/// <summary>
/// Selection for the equip screen: the first equipped item, weapon, armour, shield then bag.
/// </summary>
public partial class EquipmentSelectWidget
{
	/// <summary>
	/// Selects the first equipped cell, looking row by row; with nothing equipped it falls back to
	/// the first available item.
	/// </summary>
	private void SelectFirstAvailableEquippedEquipment()
	{
		for (int i = 0; i < _equipmentRowData.Count; ++i)
		{
			EquipmentButtonRowData row = (EquipmentButtonRowData) _equipmentRowData[i][0];
			if (SelectIfEquipped(ref row.weaponData) || SelectIfEquipped(ref row.armourData)
				|| SelectIfEquipped(ref row.shieldData) || SelectIfEquipped(ref row.bagData))
			{
				_equipmentRowData[i][0] = row;
				NotifyEquipmentSelected();
				return;
			}
		}
		SelectFirstAvailableEquipment();
	}

	private bool SelectIfEquipped(ref EquipmentButtonData data)
	{
		if (data.visible && data.equipped)
		{
			data.selected = true;
			_currentEquipment = data.equipment;
			return true;
		}
		return false;
	}
}
