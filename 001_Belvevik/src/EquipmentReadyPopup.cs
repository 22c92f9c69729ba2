/*
 * Popup announcing that a piece of equipment is ready: SetData reads the Equipment from args[1]
 * and its tier from args[2]. It fills the troop and equipment names, the four stat modifiers, the
 * icon and tier sprites and the weight, and stores the troop's full-size image path for
 * GetTexturePath. The view button, wired in Start, closes the popup's container and opens
 * CommandersScreen without arguments, using the state manager cached in Awake.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class EquipmentReadyPopup : MonoBehaviour, IPopupWidget
{
    [SerializeField]
    private UILabel _troopType;
    [SerializeField]
    private UILabel _equipName;
    [SerializeField]
    private UILabel _attack;
    [SerializeField]
    private UILabel _armour;
    [SerializeField]
    private UILabel _speed;
    [SerializeField]
    private UILabel _carry;
    [SerializeField]
    private UILabel _weight;
    [SerializeField]
    private UISprite _eqLevelSprite;
    [SerializeField]
    private UISprite _eqImageSprite;
    [SerializeField]
    private UIEventListener _viewArmiesButton;
    private const string THUMB_ICON = "equipment_tile_icon_{0}";

    private string _imagePath;

    private IUIStateManager _stateManager;

    private void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
    }

    private void Start()
    {
        _viewArmiesButton.onClick += ViewArmiesClick;
    }

    public void ViewArmiesClick(GameObject go)
    {
        _stateManager.HideUI(transform.parent.gameObject);
        GameObject screen = ClientSingleton.Instance.UIStateManager.InstantiateUI("CommandersScreen");
        _stateManager.ShowUI(screen);
    }

    /// <summary>
    /// Formats a stat change with colour markup: 0 shows a white "-", 3 shows a green "+3", and -2
    /// shows a red "-2", with the minus sign coming from ToString.
    /// </summary>
    private void SetNormalStatValue(UILabel label, int statModifier)
    {
        if (statModifier == 0)
        {
            label.text = Utilities.COLOR_White + "-" + Utilities.COLOR_End;
        }
        else if (statModifier > 0)
        {
            label.text = Utilities.COLOR_KOTR_Green + "+" + statModifier + Utilities.COLOR_End;
        }
        else
        {
            label.text = Utilities.COLOR_KOTR_Red + statModifier.ToString() + Utilities.COLOR_End;
        }
    }

    public void SetData(params object[] args)
    {
        Equipment _equipment = (Equipment)args[1];
        int _tierLevel = (int)args[2];

        _imagePath = "troopImages/troop_fullsize_" + _equipment.UnitId;
        _troopType.text = L10NUtils.Localize("troop_colon") + " " + L10NUtils.Localize("unit_TRINITY_UNIT_short_" + _equipment.UnitId);
        _equipName.text = L10NUtils.Localize("eq_" + _equipment.Id.ToString() + "_title");

        SetNormalStatValue(_attack, _equipment.AttackMod);
        SetNormalStatValue(_armour, _equipment.ArmourMod);
        SetNormalStatValue(_speed, _equipment.SpeedMod);
        SetNormalStatValue(_carry, _equipment.CarryMod);
        // The equipment type name, lower-cased, picks the thumbnail sprite through THUMB_ICON.
        Utilities.ChangeSprite(_eqImageSprite, string.Format(THUMB_ICON, _equipment.Type.ToString().ToLower()));
        // The tier is padded to two digits for the sprite name, so tier 3 gives
        // "icon_number-03_24px".
        Utilities.ChangeSprite(_eqLevelSprite, string.Format("icon_number-{0}_24px", _tierLevel.ToString("00")));

        // Concatenating with the empty string turns EquipmentPoints into text.
        _weight.text = string.Empty + _equipment.EquipmentPoints;
    }

    public bool IsImageGrayScale()
    {
        return false;
    }

    public bool ShowCloseButton()
    {
        return true;
    }

    public string GetTexturePath()
    {
        return _imagePath;
    }

    public float GetBgHeight()
    {
        return 0;
    }
}
