/*
 * Orders units with unlocked ones first, then by build points ascending through
 * UnitSpec.CompareTo, always looking the specs up in the TRINITY race.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model
{
    public class UnitComparer : IComparer<UnitInfo>
    {
        public UnitComparer()
        {

        }

        public int Compare(UnitInfo x, UnitInfo y)
        {
            var race = KotrContext.Instance.Model.StaticModel.RaceSpecs["TRINITY"];
            if (x.Unlocked && !y.Unlocked) //Always put unlocked units before locked units
            {
                return -1;
            }
            if (!x.Unlocked && y.Unlocked)
            {
                return 1;
            }
            // Reached when both units are unlocked or both are locked; for example, 50 against 80
            // build points gives -30, so the 50-point unit comes first.
            return race.GetUnitSpec(x.Id).CompareTo(race.GetUnitSpec(y.Id));
        }
    }
}
