/*
 * Renders one troop slot in the troop grid and reports taps on it. SetTroopData picks one of three
 * looks: a locked slot showing its unlock level, an empty slot inviting the player to add troops,
 * or a filled slot. A filled slot shows the unit portrait, injured overlay, count, type icon and
 * equipment levels, looked up from MilitaryService. Taps on the troop and equipment buttons are
 * re-raised through onClick and onEquipmentClick with this object, which lets TroopGrid find the
 * button and its slot index.
 */
using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Belvevik.Shared.UI;

/// <summary>
/// Contains all the UI logic that will be attached to a troop within the troop grid
/// </summary>
public class TroopGridButton : MediatedUi
{
    #region variables
    [SerializeField]
	private GameObject _lockedView;
	[SerializeField]
	private UILabel _lockedLevelLabel;

	[SerializeField]
	private GameObject _normalView;
    [SerializeField]
    private UIImageButton _troopButton;
    [SerializeField]
    private UIImageButton _equipmentButton;
    [SerializeField]
    private UISprite _troopSprite;
    [SerializeField]
    private UISprite _injuredSprite;
    [SerializeField]
    private UISprite _outOfActionSprite;
    [SerializeField]
    private UISprite _addSprite;
    [SerializeField]
    private UILabel _troopName;
    [SerializeField]
    private UILabel _troopCount;
    [SerializeField]
    private UISprite _weaponLevel;
    [SerializeField]
    private UISprite _armourLevel;
    [SerializeField]
    private UISprite _shieldLevel;
    [SerializeField]
    private UISprite _bagLevel;
    [SerializeField]
	private UISprite _typeIcon;
    #endregion
	#region Properties
	/// <summary>
	/// Set by SetTroopData and 0 for an empty slot; GetTroopName builds its localization key from
	/// it.
	/// </summary>
	public int TroopId { get; protected set; }
	#endregion

	#region Unity Events
	// Use this for initialization
	protected override void Awoken ()
    {
		base.Awoken();
        UIEventListener.Get(_troopButton.gameObject).onClick += HandleTroopClick;
        UIEventListener.Get(_equipmentButton.gameObject).onClick += HandleEquipmentClick;
	}
	#endregion

	#region Methods
    public UIEventListener.VoidDelegate onClick;
    public UIEventListener.VoidDelegate onEquipmentClick;
	/// <summary>
	/// Format pattern for the type icon sprite; the lowercased type name fills the placeholder,
	/// e.g. INFANTRY gives icon_16px_infantry.
	/// </summary>
	private static string UNIT_TYPE_ICON_PREFIX = "icon_16px_{0}";

    /// <summary>
    /// Passes this object rather than the tapped child, so subscribers can call
    /// GetComponent&lt;TroopGridButton&gt; on it.
    /// </summary>
    private void HandleTroopClick(GameObject go)
    {
        if (onClick != null)
        {
            onClick(this.gameObject);
        }
    }

    private void HandleEquipmentClick(GameObject go)
    {
        if (onEquipmentClick != null)
        {
            onEquipmentClick(this.gameObject);
        }
    }

	/// <summary>
	/// Sets all of the data of the troop.
	/// </summary>
	/// <param name="slot">The troop slot to display, or null for an empty slot.</param>
	/// <param name="unlockedAtLevel">The commander level the slot unlocks at; above zero shows the slot as locked.</param>
	/// <param name="isInteractable">Whether the buttons can be selected</param>
    public void SetTroopData(IUnitSlot slot, int unlockedAtLevel, bool isInteractable)
    {
		// Any positive level means locked. Only the lock view and its level label change, and the
		// method returns before TroopId or the normal view's widgets are touched, so TroopId keeps
		// its previous value.
		if(unlockedAtLevel > 0)
		{
			_lockedView.SetActive(true);
			_normalView.SetActive(false);
			_lockedLevelLabel.text = L10NUtils.LocalizeNumber(unlockedAtLevel);
			return;
		}
		else
		{
			_lockedView.SetActive(false);
			_normalView.SetActive(true);
            _equipmentButton.isEnabled = isInteractable;
            // Visible here for any non-null slot. The empty-slot and no-equipment branches below
            // hide it again, so it stays shown only for a unit with at least one equipped item.
            _equipmentButton.gameObject.SetActive(slot != null);
            _troopButton.isEnabled = isInteractable;
            

            // A slot whose UnitId is 0 is treated like a null slot and gets the add-troops look.
            if (slot != null && slot.UnitId != 0)
            {
                // Stored before GetTroopName below, which reads it.
                this.TroopId = slot.UnitId;
                _troopSprite.gameObject.SetActive(true);
                _troopSprite.ChangeSprite("troop_slot_" + slot.UnitId);
                _injuredSprite.gameObject.SetActive(slot.Injured > 0);
                // The overlay height scales 135 pixels by the injured share and is truncated by
                // the cast. For example, 0.4 gives 54 and 0.999 gives 134.
                _injuredSprite.height = (int)(135 * slot.InjuredPercentage);
                _outOfActionSprite.gameObject.SetActive(slot.IsOutOfAction);
                _addSprite.gameObject.SetActive(false);

                _troopName.color = Color.white;
                _troopName.text = GetTroopName();
                _troopCount.gameObject.SetActive(true);
                _troopCount.text = L10NUtils.LocalizeNumber(slot.Count);

                UnitSpec.UnitType troopType = MilitaryService.GetUnitSpec(slot.UnitId).EnumType;
                // Cavalry is shown with the infantry icon.
                troopType = (troopType == UnitSpec.UnitType.CAVALRY) ? UnitSpec.UnitType.INFANTRY : troopType;
                _typeIcon.gameObject.SetActive(true);
                _typeIcon.ChangeSprite(string.Format(UNIT_TYPE_ICON_PREFIX, troopType.ToString().ToLower()));

                // The widget is resized to the sprite's outer rectangle, rounded up; a 15.2 by 16
                // sprite gives 16 by 16.
                if (_typeIcon.atlas.GetSprite(_typeIcon.spriteName) != null)
                {
                    _typeIcon.width = Mathf.CeilToInt(_typeIcon.atlas.GetSprite(_typeIcon.spriteName).outer.width);
                    _typeIcon.height = Mathf.CeilToInt(_typeIcon.atlas.GetSprite(_typeIcon.spriteName).outer.height);
                }
                else
                {
                    // If the type's sprite is missing from the atlas, the infantry icon is used
                    // instead. If that is missing too, the widget keeps its previous size.
                    _typeIcon.spriteName = string.Format(UNIT_TYPE_ICON_PREFIX, UnitSpec.UnitType.INFANTRY.ToString().ToLower());
                    if (_typeIcon.atlas.GetSprite(_typeIcon.spriteName) != null)
                    {
                        _typeIcon.width = Mathf.CeilToInt(_typeIcon.atlas.GetSprite(_typeIcon.spriteName).outer.width);
                        _typeIcon.height = Mathf.CeilToInt(_typeIcon.atlas.GetSprite(_typeIcon.spriteName).outer.height);
                    }
                }
                

                if (slot.Equipment.Count > 0)
                {
                    // Set the top right sprite (equipment) icon levels
                    bool hasEquipment = MilitaryService.GetEquipmentForTroop(slot.UnitId, EquipmentType.WEAPON).Count > 0;
                    _weaponLevel.gameObject.SetActive(hasEquipment);
                    hasEquipment = MilitaryService.GetEquipmentForTroop(slot.UnitId, EquipmentType.ARMOUR).Count > 0;
                    _armourLevel.gameObject.SetActive(hasEquipment);
                    hasEquipment = MilitaryService.GetEquipmentForTroop(slot.UnitId, EquipmentType.SHIELD).Count > 0;
                    _shieldLevel.gameObject.SetActive(hasEquipment);
                    hasEquipment = MilitaryService.GetEquipmentForTroop(slot.UnitId, EquipmentType.BAG).Count > 0;
                    _bagLevel.gameObject.SetActive(hasEquipment);

                    // Each equipped id is resolved to its type, and its level is written as two
                    // digits, e.g. level 3 becomes icon_12px_number-03. If two ids share a type,
                    // the later one wins.
                    for (int i = 0; i < slot.Equipment.Count; i++)
                    {
                        Equipment equipment = MilitaryService.GetEquipmentFromId(slot.Equipment[i]);
                        switch (equipment.Type)
                        {
                            case EquipmentType.WEAPON:
                                _weaponLevel.ChangeSprite(string.Format("icon_12px_number-{0}", MilitaryService.GetEquipmentLevelFromId(equipment.Id).ToString("00")));
                                break;
                            case EquipmentType.ARMOUR:
                                _armourLevel.ChangeSprite(string.Format("icon_12px_number-{0}", MilitaryService.GetEquipmentLevelFromId(equipment.Id).ToString("00")));
                                break;
                            case EquipmentType.SHIELD:
                                _shieldLevel.ChangeSprite(string.Format("icon_12px_number-{0}", MilitaryService.GetEquipmentLevelFromId(equipment.Id).ToString("00")));
                                break;
                            case EquipmentType.BAG:
                                _bagLevel.ChangeSprite(string.Format("icon_12px_number-{0}", MilitaryService.GetEquipmentLevelFromId(equipment.Id).ToString("00")));
                                break;
                        }
                    }
                }
                else
                {
                    // With no equipped items the equipment button is hidden, and the four level
                    // indicators are left as they were.
                    _equipmentButton.gameObject.SetActive(false);
                }
            }
            else
            {
                // In the empty-slot look, TroopId goes back to 0, and the add sprite and grey
                // add-troops label replace the unit visuals.
                this.TroopId = 0;

                _equipmentButton.gameObject.SetActive(false);
                _troopSprite.gameObject.SetActive(false);
                _injuredSprite.gameObject.SetActive(false);
                _outOfActionSprite.gameObject.SetActive(false);
                _addSprite.gameObject.SetActive(true);
                _typeIcon.gameObject.SetActive(false);
                _troopCount.gameObject.SetActive(false);
                _troopName.color = Utilities.KOTR_LightGrey_Color;
                _troopName.text = L10NUtils.Localize("commanders_add_troops");
            }
		}
    }

    public string GetTroopName()
    {
        return L10NUtils.Localize("unit_TRINITY_UNIT_short_"+TroopId);
    }
	#endregion
}
