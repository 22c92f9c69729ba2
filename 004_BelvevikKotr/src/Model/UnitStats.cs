/*
 * Battle stats built on AttackStats. CreateUnitStatsWithBonuses copies the base attack, armour,
 * carry and speed, and puts the equipment's modifiers into the separate bonus fields while leaving
 * the source untouched. Size gets no bonus.
 */
namespace Belvevik.Kotr.Model
{
    public class UnitStats : AttackStats
    {
        public UnitStats() {}


        public static UnitStats CreateUnitStatsWithBonuses(AttackStats stats, Equipment equipment)
        {
            return new UnitStats(){
                Attack         = stats.Attack,
                AttackBonus    = equipment.AttackMod,

                Armour         = stats.Armour,
                ArmourBonus    = equipment.ArmourMod,

                Carry          = stats.Carry,
                CarryBonus     = equipment.CarryMod,

                Speed          = stats.Speed,
                SpeedBonus     = equipment.SpeedMod,

                Size           = stats.Size
            };
        }
    }
}
