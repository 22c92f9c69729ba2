/*
 * Abstract base for unit combat figures. Each stat has a base value and a bonus, and both can be
 * set only within the assembly. The Total properties add the two, so an Attack of 10 with an
 * AttackBonus of 3 gives a TotalAttack of 13.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
    public abstract class AttackStats
    {
        protected AttackStats()
        {
        }

        public int Attack { get; internal set; }

        public int Armour { get; internal set; }

        public int Speed { get; internal set; }

        public int Carry { get; internal set; }

        public int AttackBonus { get; internal set; }

        public int ArmourBonus { get; internal set; }

        public int SpeedBonus { get; internal set; }

        public int CarryBonus { get; internal set; }

        public int TotalAttack 
        { 
            get { return Attack + AttackBonus; } 
        }

        public int TotalArmour 
        { 
            get { return Armour + ArmourBonus; } 
        }

        public int TotalCarry 
        { 
            get { return Carry + CarryBonus;} 
        }

        public int Size { get; internal set; }
    }
}
