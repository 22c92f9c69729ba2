/*
 * Fills one district panel of a scouting report. It shows the resource amount for the panel's
 * configured resource type, the wall level, and the guarding commander's portrait, name, army
 * size, level and troop mix. Populate drives everything, and PopulateResources is virtual so the
 * keep panel can show all its resources instead. A null district only sets the resource line to
 * the "none" text and leaves the other labels as they were.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Scouting;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class ScoutedDistrictUI : MonoBehaviour
{
    [SerializeField]
    private ResourceTypes _resourceType;

    [SerializeField]
    private GameObject _commanderGroup;
    [SerializeField]
    private GameObject _noCommanderGroup;
    [SerializeField]
    protected UILabel _districtNameAndQTY;
    [SerializeField]
    private UILabel _commanderName;
    [SerializeField]
    private UILabel _commanderArmyPoints;
    [SerializeField]
    private UILabel _commanderLevel;
    [SerializeField]
    private UILabel _commanderInfantry;
    [SerializeField]
    private UILabel _commanderRanged;
    [SerializeField]
    private UILabel _commanderMounted;
    [SerializeField]
    private UILabel _wallLevelLabel;
    [SerializeField]
    private UISprite _commanderSprite;

    protected virtual void PopulateResources(ScoutedResources resources)
    {
        int value = 0;
        // This default text is kept when resources is null and is otherwise replaced by the
        // formatted amount. For example, FOOD with Food = 1500 gives the food district name, then
        // ": ", then the localized 1500.
        string localized = L10NUtils.Localize("none_resources");
        if (_resourceType == ResourceTypes.FOOD)
        {
            if (resources != null)
            {
                value = resources.Food;
                localized = L10NUtils.LocalizeNumber(value);
            }

            _districtNameAndQTY.text = L10NUtils.Localize("defenses_distict_food") + ": " + localized;
        }
        else if (_resourceType == ResourceTypes.ORE)
        {
            if (resources != null)
            {
                value = resources.Ore;
                localized = L10NUtils.LocalizeNumber(value);
            }
            _districtNameAndQTY.text = L10NUtils.Localize("defenses_distict_ore") + ": " + localized;
        }
        else if (_resourceType == ResourceTypes.STONE)
        {
            if (resources != null)
            {
                value = resources.Stone;
                localized = L10NUtils.LocalizeNumber(value);
            }
            _districtNameAndQTY.text = L10NUtils.Localize("defenses_distict_stone") + ": " + localized;
        }
        else if (_resourceType == ResourceTypes.TIMBER)
        {
            if (resources != null)
            {
                value = resources.Timber;
                localized = L10NUtils.LocalizeNumber(value);
            }
            _districtNameAndQTY.text = L10NUtils.Localize("defenses_distict_timber") + ": " + localized;
        }
    }

    public void Populate(ScoutedDistrict district)
    {
        PopulateResources(district != null ? district.Resources : null);

        if (district != null)
        {
            _wallLevelLabel.text = L10NUtils.LocalizeNumber(district.WallLevel);

            ScoutedCommander commander = district.Commander;
            // A commander id of 0 is treated the same as no commander, so the empty group is
            // shown.
            if (commander != null && commander.Id != 0)
            {
                _commanderGroup.SetActive(true);
                _noCommanderGroup.SetActive(false);
                // Sprite and name keys are built from the id; for example, id 12 gives
                // "commander_65_thumb_12" and "commander_name_CMD_12".
                Utilities.ChangeSprite(_commanderSprite, string.Format("commander_65_thumb_{0}", commander.Id));
                _commanderName.text = L10NUtils.Localize("commander_name_CMD_" + commander.Id);
                _commanderArmyPoints.text = string.Format(L10NUtils.Localize("army_size"), commander.ArmySize);
                _commanderLevel.text = L10NUtils.LocalizeNumber(commander.Level);
                // Breakdown values are shown as given with "%" appended, with no scaling here.
                _commanderInfantry.text = L10NUtils.LocalizeNumber(commander.ArmyBreakdown.Infantry) + "%";
                _commanderRanged.text = L10NUtils.LocalizeNumber(commander.ArmyBreakdown.Ranged) + "%";
                _commanderMounted.text = L10NUtils.LocalizeNumber(commander.ArmyBreakdown.Cavalry) + "%";
            }
            else
            {
                _commanderGroup.SetActive(false);
                _noCommanderGroup.SetActive(true);
            }
        }
    }
}
