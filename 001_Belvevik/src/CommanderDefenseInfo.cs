/*
 * Shows a district's localized name and header icon for a commander's defense assignment, building
 * both the localization key and the sprite name from format strings.
 */
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class CommanderDefenseInfo : MonoBehaviour
{
	/// <summary>
	/// Filled with one of the icon suffixes below, giving names such as icon-header_food.
	/// </summary>
	private static readonly string DISTRICT_ICON_PREFIX = "icon-header_{0}";
	private static readonly string FOOD_ICON            = "food";
	private static readonly string ORE_ICON             = "ore";
	private static readonly string WOOD_ICON            = "timber";
	private static readonly string KEEP_ICON            = "silver";
	private static readonly string STONE_ICON           = "stone";

	[SerializeField] private UILabel _districtName;
	[SerializeField] private UISprite _icon;

    private static readonly string DISTRICT_LOC_KEY = "settlement_district_{0}";

	/// <summary>
	/// The name is localized from settlement_district_ plus the id. Only the five known district
	/// ids change the icon. Any other id, null included, leaves the previous sprite in place,
	/// because each comparison calls Equals on the constant.
	/// </summary>
	public void SetData(string districtId)
	{
        _districtName.text = L10NUtils.Localize(string.Format(DISTRICT_LOC_KEY, districtId));


        if (Utilities.DISTRICT_FOOD_PRODUCTION.Equals(districtId))
        {
            Utilities.ChangeSprite(_icon, string.Format(DISTRICT_ICON_PREFIX, FOOD_ICON));
        }
        else if (Utilities.DISTRICT_ORE_PRODUCTION.Equals(districtId))
        {
            Utilities.ChangeSprite(_icon, string.Format(DISTRICT_ICON_PREFIX, ORE_ICON));
        }
        else if (Utilities.DISTRICT_STONE_PRODUCTION.Equals(districtId))
        {
            Utilities.ChangeSprite(_icon, string.Format(DISTRICT_ICON_PREFIX, STONE_ICON));
        }
        else if (Utilities.DISTRICT_TIMBER_PRODUCTION.Equals(districtId))
        {
            Utilities.ChangeSprite(_icon, string.Format(DISTRICT_ICON_PREFIX, WOOD_ICON));
        }
        else if (Utilities.DISTRICT_KEEP.Equals(districtId))
        {
            Utilities.ChangeSprite(_icon, string.Format(DISTRICT_ICON_PREFIX, KEEP_ICON));
        }
	}


}
