/*
 * Keep version of the scout panel. It plays its own reveal clip, and after the base class writes
 * the district's single resource count, it also fills ore, food, stone and timber labels formatted
 * to thousands.
 */
using UnityEngine;

public class KeepDistrictScoutInfo : DistrictScoutInfo
{
    [SerializeField]
    private UILabel _keepOre;

    [SerializeField]
    private UILabel _keepFood;

    [SerializeField]
    private UILabel _keepStone;

    [SerializeField]
    private UILabel _keepTimber;

    protected override string RevealAnimationName
    {
        get { return "KeepDistrictRevealAnimation"; }
    }

    protected override void SetResources(Belvevik.Kotr.Model.Scouting.ScoutedResources resources)
    {
        // The base call still fills the one count that matches _resourceType before the four keep
        // labels are written; silver gets no keep label.
        base.SetResources(resources);

        _keepOre.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumberToThousands(resources.Ore);
        _keepFood.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumberToThousands(resources.Food);
        _keepStone.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumberToThousands(resources.Stone);
        _keepTimber.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumberToThousands(resources.Timber);
    }
}
