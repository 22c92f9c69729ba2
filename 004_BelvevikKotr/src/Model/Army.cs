/*
 * Builds a named army from JSON and compares armies by content. FromJson turns each non-null
 * troops entry into a slot via UnitSlot.FromJson and then derives TotalTroops from those slots.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Model
{
    public class Army
    {
        public Army() { }

        public string Name { get; protected set; }

        public int TotalTroops { get; protected set; }

        public List<IUnitSlot> TroopSlots { get; protected set; }

        public static Army FromJson(JsonNode json)
        {
            Army army = new Army();

            army.Name = json.GetField("name").str;

            var unitSlots = new List<IUnitSlot>();
            var jTroops = json.GetField("troops").list;
            foreach (JsonNode jUnit in jTroops)
            {
                // JSON null entries in the troops array are dropped, so slot indexes in TroopSlots
                // can differ from positions in the source array.
                if (jUnit.type == JsonNode.Type.NULL) continue;

                unitSlots.Add(UnitSlot.FromJson(jUnit));
            }
            army.TroopSlots = unitSlots;

            // Only positive counts are summed, so a slot with a zero or negative count does not
            // lower the total; counts of 5, 0 and 3 give a total of 8.
            int totalTroop = 0;
            foreach (var slot in army.TroopSlots)
            {
                if (slot.Count > 0)
                {
                    totalTroop += slot.Count;
                }
            }
            army.TotalTroops = totalTroop;

            return army;
        }

        /// <summary>
        /// Equality requires the exact same runtime type, the same number of slots, equal slots at
        /// each position and equal names; the same troops in a different slot order compare
        /// unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            Army b = (Army)obj;
            if (b.TroopSlots.Count != this.TroopSlots.Count)
            {
                return false;
            }
            for (int i = 0; i < this.TroopSlots.Count; i++)
            {
                if (!this.TroopSlots[i].Equals(b.TroopSlots[i]))
                {
                    return false;
                }
            }

            return string.Equals(b.Name, Name);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
