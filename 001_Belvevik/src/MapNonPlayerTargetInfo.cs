/*
 * Fills an icon, title and description for a map target that no player owns. SetData picks one
 * branch: shrine data first, then a PVE battle type, then a resource-tile battle type, but only
 * when a ResourceTile is given. Any other case leaves the widget unchanged. Each branch builds
 * sprite names and localization keys by formatting a lower-cased type or a shrine type number into
 * the fixed patterns below.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

using UnityEngine;

/// <summary>
/// Displays map information for non-player things on the map.
/// For example: Pve gathering, CRT gathering, shrines.
/// </summary>
public class MapNonPlayerTargetInfo : MonoBehaviour
{
    [SerializeField]
    private UISprite _icon;
    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UILabel _description;

    /// <summary>
    /// Format patterns for sprite names and localization keys. Each {0} takes a lower-cased
    /// resource type or a shrine type number.
    /// </summary>
    private static readonly string GATHERING_ICON_PREFIX = "icon-roster_resource-{0}";
    private static readonly string PVE_ICON_PREFIX = "pve_icon_{0}";
    private static readonly string GATHERING_LOC_KEY = "conquerable_tile_{0}";
    private static readonly string SHRINE_LOC_KEY = "shrine_title_{0}";
    private static readonly string SHRINE_ICON = "icon_28px_shrines";
    private static readonly string REALM_TOWER_ICON = "badge_tower";
    private static readonly string RES_TILE_LOC_KEY = "resource_tile_{0}";

    private static readonly string PVE_TITLE_LOC_KEY = "army_marker_pve_title";

    /// <summary>
    /// Sets the data for pve, gathering tiles and shrines.
    /// </summary>
    /// <param name="data">data that this widget uses to set itself.</param>
    /// <param name="tile">if tile is passed in, then this indicates that the data passed in is a resource node</param>
    public void SetData(CommanderMapData data, ResourceTile tile = null)
    {

        // When Shrine is set, Commander is not read at all.
        if (data.Shrine != null)
        {
            SetForShrine(data);
        }
        else if (data.Commander.BattleType == BType.PVE)
        {
            SetForPve(data);
        }
        else if (data.Commander.BattleType == BType.RESOURCE_TILE && tile != null)
        {
            SetForCrt(data, tile);
        }
    }

    private void SetForPve(CommanderMapData data)
    {
        string type = data.Commander.PveResourceType;
        // A type of STONE becomes pve_icon_stone for the icon and resource_tile_stone for the
        // description key.
        Utilities.ChangeSprite(_icon, string.Format(PVE_ICON_PREFIX, type.ToLower()));
        _title.text = string.Format(L10NUtils.Localize(PVE_TITLE_LOC_KEY), L10NUtils.LocalizeNumber(data.Commander.PveLevel));
        _description.text = L10NUtils.Localize(string.Format(RES_TILE_LOC_KEY, type.ToLower()));
        
        // The comparison is case-sensitive against the enum name, such as STONE, so a type in
        // another case falls through to white.
        if (type.Equals(ResourceTypes.STONE.ToString()))
        {
            _description.color = Utilities.KOTR_STONE_Color;
        }
        else if (type.Equals(ResourceTypes.ORE.ToString()))
        {
            _description.color = Utilities.KOTR_ORE_Color;
        }
        else if (type.Equals(ResourceTypes.FOOD.ToString()))
        {
            _description.color = Utilities.KOTR_FOOD_Color;
        }
        else if (type.Equals(ResourceTypes.TIMBER.ToString()))
        {
            _description.color = Utilities.KOTR_TIMBER_Color;
        }
        else if (type.Equals(ResourceTypes.SILVER.ToString()))
        {
            _description.color = Utilities.KOTR_SILVER_Color;
        }
        else
        {
            _description.color = Color.white;
        }
    }

    private void SetForCrt(CommanderMapData data, ResourceTile tile)
    {
        // The tile type's enum name, lower-cased, feeds the icon, title and description keys. The
        // colour comes from the tile type directly.
        string name = tile.Type.ToString().ToLower();
        Utilities.ChangeSprite(_icon, string.Format(GATHERING_ICON_PREFIX, name));
        _title.text = L10NUtils.Localize(string.Format(GATHERING_LOC_KEY, name));
        _description.text = L10NUtils.Localize(string.Format(RES_TILE_LOC_KEY, name));
        _description.color = Utilities.GetResourceColor(tile.Type);
    }

    private void SetForShrine(CommanderMapData data)
    {
        // Tower and the four wall types share the tower badge. Every other shrine type uses the
        // shrine icon.
        bool isTower = false;
        switch (data.Shrine.Type)
        {
            case ShrineTypes.TOWER:
            case ShrineTypes.NW_WALL:
            case ShrineTypes.NE_WALL:
            case ShrineTypes.SW_WALL:
            case ShrineTypes.SE_WALL:
            {
                isTower = true;
                break;
            }
        }

        Utilities.ChangeSprite(_icon, isTower ? REALM_TOWER_ICON : SHRINE_ICON);
        // The title key uses the shrine type's numeric value, not its name.
        _title.text = L10NUtils.Localize(string.Format(SHRINE_LOC_KEY, (int)(data.Shrine.Type)));
        string description = string.Empty;

        // Only the first buff's text is shown. With no buffs the description stays empty.
        if (data.ShrineBuffs.Count > 0)
        {
            ShrineAttackScreen.SetBuffText(data.ShrineBuffs[0], ref description);
        }

        _description.text = description;
    }
}
