/*
 * Numbers equipment slots from 1 (weapon) to 4 (bag), so 0 is unnamed.
 */
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Model {
    public enum EquipmentType {
        WEAPON = 1,
        SHIELD,
        ARMOUR,
        BAG
    }
}
