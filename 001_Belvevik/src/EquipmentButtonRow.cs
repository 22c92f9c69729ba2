/*
 * Shows one row of up to four equipment buttons, each configured from its own EquipmentButtonData.
 * UpdateData simply repeats SetData, so every refresh resets all of the row's buttons.
 */
using UnityEngine;
using Belvevik.Kotr.View.Shared.Mil2;

/// <summary>
/// Scroll-list row of four equipment buttons (weapon, armour, shield, bag) of one level, drawn
/// from an EquipmentButtonRowData.
/// </summary>
public class EquipmentButtonRow : MonoBehaviour, IDigitScrollWidget
{
	[SerializeField]
	private EquipmentStatusButton _weaponButton;
	[SerializeField]
	private EquipmentStatusButton _armourButton;
	[SerializeField]
	private EquipmentStatusButton _shieldButton;
	[SerializeField]
	private EquipmentStatusButton _bagButton;

	private int _index = -1;

	public int Index
	{
		get { return _index; }
		set { _index = value; }
	}

	public void Init()
	{
	}

	public UIPanel[] GetButtonPanels()
	{
		return new UIPanel[] { _weaponButton.Panel, _armourButton.Panel, _shieldButton.Panel, _bagButton.Panel };
	}

	public void StopRunningTintTweens()
	{
		_weaponButton.CancelTint();
		_armourButton.CancelTint();
		_shieldButton.CancelTint();
		_bagButton.CancelTint();
	}

	public void SetData(object[] data)
	{
		// The row is expected as the first element of data. Any other type there makes this cast
		// throw.
		EquipmentButtonRowData row = (EquipmentButtonRowData)data[0];
		SetButton(_weaponButton, row.weaponData);
		SetButton(_armourButton, row.armourData);
		SetButton(_shieldButton, row.shieldData);
		SetButton(_bagButton, row.bagData);
	}

	public void UpdateData(object[] data)
	{
		SetData(data);
	}

	private void SetButton(EquipmentStatusButton button, EquipmentButtonData data)
	{
		// A hidden button is switched off and keeps whatever data it had before.
		button.gameObject.SetActive(data.visible);
		if (!data.visible)
		{
			return;
		}
		button.EquipmentAtlas = data.equipmentAtlas;
		button.SetData(data.equipment, data.level, data.unlocked, data.researching, data.upgradeable, data.isEquippable, data.equipped);
		button.UseLockedSprite(data.highlightLocked);
		button.CachedStatusButton.Selected = data.selected;
		// The progress value is applied only while research runs.
		if (data.researching)
		{
			button.SetProgress(data.researchProgress);
		}
		button.CachedStatusButton.onClick = data.onClick;
		// The tint starts only when doTint is set. StopRunningTintTweens cancels it on all four
		// buttons.
		if (data.doTint)
		{
			button.Tint(data.tintDelay);
		}
	}
}
