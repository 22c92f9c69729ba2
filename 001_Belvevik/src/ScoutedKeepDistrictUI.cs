/*
 * Keep version of the scouted district panel: it shows the keep's title plus separate counts for
 * silver, food, ore, stone and timber. The base class's Populate calls this override.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Scouting;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class ScoutedKeepDistrictUI : ScoutedDistrictUI
{
    [SerializeField]
    private UILabel _silverQty;
    [SerializeField]
    private UILabel _timberQTY;
    [SerializeField]
    private UILabel _stoneQTY;
    [SerializeField]
    private UILabel _oreQTY;
    [SerializeField]
    private UILabel _foodQTY;

    protected override void PopulateResources(ScoutedResources resources)
    {
        _districtNameAndQTY.text = L10NUtils.Localize("defenses_distict_keep");
        // A null resources object shows 0 in every field instead of the "none" text the base class
        // uses.
        _silverQty.text = L10NUtils.LocalizeNumber(resources != null ? resources.Silver : 0);
        _foodQTY.text = L10NUtils.LocalizeNumber(resources != null ? resources.Food : 0);
        _oreQTY.text = L10NUtils.LocalizeNumber(resources != null ? resources.Ore : 0);
        _stoneQTY.text = L10NUtils.LocalizeNumber(resources != null ? resources.Stone : 0);
        _timberQTY.text = L10NUtils.LocalizeNumber(resources != null ? resources.Timber : 0);
    }
}
