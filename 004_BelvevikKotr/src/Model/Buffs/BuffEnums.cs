/*
 * Defines the stat a buff changes, the operation it uses (add, multiply, min, max), and its
 * source.
 */
#region


#endregion

namespace Belvevik.Kotr.Model.Buffs {
    public enum BuffCategories {
        ATTACK,
        HEAL_TIME_REDUCTION,
        ARMY_SPEED,
        HP,
        REALM_ATTACK,
        SHIELDED
    }

    public enum BuffOps {
        ADD,
        MUL,
        MIN,
        MAX
    }

    public enum BuffTypes {
        SHRINE,
        EQUIPMENT
    }
}
