/*
 * Fills eight pairs of unit name and unit count labels from a commander's army. SetCommanderData
 * walks slot indexes 0 to 7. A slot that exists in TroopSlots shows its localized unit name and
 * count, or the empty-slot text when its UnitId is 0 or less. Indexes past the end of the list
 * show the locked text with no count.
 */
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Api;

public class ArmyTextDetails : MonoBehaviour
{
	[SerializeField] private UILabel[] _unitNames = new UILabel[8];
    [SerializeField] private UILabel[] _unitNumbers = new UILabel[8];

    public void SetLabelText(int slotIndex, string text)
    {
		_unitNames[slotIndex].text = text;
    }

	public void SetLabelNumberText(int slotIndex, string text)
    {
        _unitNumbers[slotIndex].text = text;
    }

	private string GetUnitName(int id)
	{
		return L10NUtils.Localize("unit_TRINITY_UNIT_short_" + id);
	}

	public void SetCommanderData(CommanderData data)
	{
		// Without a commander or an army, every label keeps whatever text it already had.
		if (data.Commander != null && data.Commander.Army != null)
		{
			List<IUnitSlot> slots = data.Commander.Army.TroopSlots;

			for (int index = 0; index < 8; index++)
			{
				if (index < slots.Count)
				{
					IUnitSlot slot = slots[index];
					SetLabelText(index, slot.UnitId > 0 ? GetUnitName(slot.UnitId) : L10NUtils.Localize("troop_button_empty"));
					SetLabelNumberText(index, slot.UnitId > 0 ? "" + slot.Count : "");
				}
				else
				{
					SetLabelText(index, L10NUtils.Localize("troop_button_locked"));
					SetLabelNumberText(index, "");
				}
			}
		}
	}
}
