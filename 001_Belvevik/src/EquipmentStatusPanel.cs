/*
 * Shows per-slot equipment level numerals and switches between a manage button and a confirm and
 * cancel pair. Clicks on those buttons are forwarded to public handler fields, which may be left
 * null. Setting ConfirmCancel to true hides manage and shows confirm and cancel; setting it to
 * false does the reverse.
 */
using UnityEngine;

public class EquipmentStatusPanel : MonoBehaviour 
{
	[SerializeField] private UISprite _weaponLevel;
	[SerializeField] private UISprite _armourLevel;
	[SerializeField] private UISprite _shieldLevel;
	[SerializeField] private UISprite _bagLevel;
	[SerializeField] private UISprite _weaponIcon;
	[SerializeField] private UISprite _armourIcon;
	[SerializeField] private UISprite _shieldIcon;
	[SerializeField] private UISprite _bagIcon;
	[SerializeField] private UIImageButton _manageEquipmentButton;
	[SerializeField] private UIImageButton _confirmEquipmentButton;
	[SerializeField] private UIImageButton _cancelEquipmentButton;
	[SerializeField] private UISprite _background;
	
	/// <summary>
	/// These are checked for null at click time, so they can be assigned after Awake or left unset.
	/// </summary>
	public UIEventListener.VoidDelegate ManageEquipmentHandler;
	public UIEventListener.VoidDelegate ConfirmEquipmentHandler;
	public UIEventListener.VoidDelegate CancelEquipmentHandler;
	
	public bool ConfirmCancel
	{
		set
		{
			if (value)
			{
				_manageEquipmentButton.gameObject.SetActive(false);
				_confirmEquipmentButton.gameObject.SetActive(true);
				_cancelEquipmentButton.gameObject.SetActive(true);
			}
			else
			{
				_manageEquipmentButton.gameObject.SetActive(true);
				_confirmEquipmentButton.gameObject.SetActive(false);
				_cancelEquipmentButton.gameObject.SetActive(false);
			}
		}
	}
	
	private void Awake()
	{
		// Listeners attach in Awake, so the three button fields must be set before the object
		// wakes.
		UIEventListener.Get(_manageEquipmentButton.gameObject).onClick += ManageEquipmentClick;
		UIEventListener.Get(_confirmEquipmentButton.gameObject).onClick += HandleConfirmClick;
		UIEventListener.Get(_cancelEquipmentButton.gameObject).onClick += HandleCancelClick;
	}

	private void ManageEquipmentClick(GameObject go)
	{
		if (ManageEquipmentHandler != null) ManageEquipmentHandler(go);
	}
	
	private void HandleConfirmClick(GameObject go)
	{
		if (ConfirmEquipmentHandler != null) ConfirmEquipmentHandler(go);
	}
	
	private void HandleCancelClick(GameObject go)
	{
		if (CancelEquipmentHandler != null) CancelEquipmentHandler(go);
	}
	
	public void SetLevels(int weaponLevel, int armourLevel, int shieldLevel, int bagLevel)
	{
		// A level of 0 hides the numeral and draws the slot icon at half alpha; any other level
		// shows a numeral and a white icon.
		if (weaponLevel != 0)
		{	
			// The level is formatted with "00", so level 4 gives the sprite
			// "icon_6px_equipment_numeral04".
			Belvevik.Shared.Utility.Utilities.ChangeSprite(_weaponLevel, "icon_6px_equipment_numeral" + weaponLevel.ToString("00"));
			_weaponLevel.gameObject.SetActive(true);
			_weaponIcon.color = Color.white;
		}
		else
		{
			_weaponIcon.color = new Color(1f, 1f, 1f, 0.5f);
			_weaponLevel.gameObject.SetActive(false);
		}
		
		if (armourLevel != 0)
		{			
			Belvevik.Shared.Utility.Utilities.ChangeSprite(_armourLevel, "icon_6px_equipment_numeral" + armourLevel.ToString("00"));
			_armourLevel.gameObject.SetActive(true);
			_armourIcon.color = Color.white;
		}
		else
		{
			_armourIcon.color = new Color(1f, 1f, 1f, 0.5f);
			_armourLevel.gameObject.SetActive(false);
		}
		
		if (shieldLevel != 0)
		{	
			Belvevik.Shared.Utility.Utilities.ChangeSprite(_shieldLevel, "icon_6px_equipment_numeral" + shieldLevel.ToString("00"));
			_shieldLevel.gameObject.SetActive(true);
			_shieldIcon.color = Color.white;
		}
		else
		{
			_shieldIcon.color = new Color(1f, 1f, 1f, 0.5f);
			_shieldLevel.gameObject.SetActive(false);
		}
		
		if (bagLevel != 0)
		{	
			Belvevik.Shared.Utility.Utilities.ChangeSprite(_bagLevel, "icon_6px_equipment_numeral" + bagLevel.ToString("00"));
			_bagLevel.gameObject.SetActive(true);
			_bagIcon.color = Color.white;
		}
		else
		{
			_bagIcon.color = new Color(1f, 1f, 1f, 0.5f);
			_bagLevel.gameObject.SetActive(false);
		}
	}
	
	public void SetConfirmCancelEnabled(bool enableConfirm, bool enableCancel)
	{
		// This toggles the button components, not their GameObjects, so visibility remains under
		// the control of ConfirmCancel.
		_confirmEquipmentButton.enabled = enableConfirm;
		_cancelEquipmentButton.enabled = enableCancel;
	}
	
	public void ActivateBackground()
	{
		// The background is only ever switched on here.
		_background.gameObject.SetActive(true);
	}
}
