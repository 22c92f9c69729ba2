/*
 * Lists the states a unit slot can be in, from active to out of action.
 */
#region

using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Buffs;

#endregion

namespace Belvevik.Kotr.Model
{
    public enum UnitSlotState
    {
        ACTIVE,
        INJURED,
        HEALING,
        OUT_OF_ACTION
    }
}
