/*
 * Editable copy of an IUnitSlot: the constructor copies every value from the source and gives
 * Equipment a new list, so adding or removing equipment here leaves the source's list untouched.
 * Injury figures are derived from Count and Injured, and equality looks only at unit id, count,
 * state and injury.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Model
{
    public class MutableUnitSlot : IUnitSlot
    {
        public MutableUnitSlot(IUnitSlot slotToCopy)
        {
            this.UnitId = slotToCopy.UnitId;
            this.Count = slotToCopy.Count;
            this.Injured = slotToCopy.Injured;
            this.State = slotToCopy.State;
            this.Equipment = new List<int>();
            this.Equipment.AddRange(slotToCopy.Equipment);
            this.Modified = slotToCopy.Modified;
            this.UnlockedAtCommanderLevel = slotToCopy.UnlockedAtCommanderLevel;
        }

        public int UnitId { get; set; }
        public int Count { get; set; }
        public float Injured { get; set; }

        /// <summary>
        /// A zero count yields 0 rather than dividing by zero; Count 10 with Injured 4 gives 0.4.
        /// </summary>
        public float InjuredPercentage { get { return this.Count == 0 ? 0 : this.Injured / this.Count; } }

        /// <summary>
        /// True only when every unit is injured, e.g. Injured 5 of Count 5; an empty slot is never
        /// out of action.
        /// </summary>
        public bool IsOutOfAction { get { return this.Count != 0 && this.Injured == this.Count; } }

        public List<int> Equipment { get; set; }
        public UnitSlotState State { get; set; }
        public bool Modified { get; set; }
        public int UnlockedAtCommanderLevel { get; set; }

        public void SetHealed()
        {
            this.Injured = 0;
        }

        public override bool Equals(object obj)
        {
            IUnitSlot temp = (IUnitSlot) obj;
            if(temp == null)
            {
                return false;
            }

            return this.UnitId.Equals(temp.UnitId) && this.Count == temp.Count && this.State == temp.State && this.Injured == temp.Injured;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
