/*
 * Fills a small display with an equipment item's localized name and description, keyed by its Id,
 * and a thumbnail sprite named from its lower-cased Type. The sprite is set by name on whatever
 * atlas the icon already uses.
 */
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class EquipmentInfoDisplay : MonoBehaviour
{
    
    [SerializeField]
    private UILabel _equipmentName;
    
    [SerializeField]
    private UILabel _equipmentDescription;
    
    [SerializeField]
    private UISprite _equipmentIcon;
    
    private static readonly string THUMB_ICON = "equipment_thumb_{0}_01";
    
    public void SetData(Equipment equipment)
    {
        _equipmentName.text = L10NUtils.Localize("eq_" + equipment.Id + "_title");
        _equipmentDescription.text = L10NUtils.Localize("eq_" + equipment.Id + "_desc");
        _equipmentIcon.spriteName = string.Format(THUMB_ICON, equipment.Type.ToString().ToLower());
    }
}
