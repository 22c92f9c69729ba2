/*
 * Wraps a list of unit slots, storing the list reference passed to the constructor.
 */
using Belvevik.Kotr.Api;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    public class ArmyDescriptor
    {
        public ArmyDescriptor(List<IUnitSlot> slots)
        {
            Slots = slots;
        }

        public List<IUnitSlot> Slots { get; set; }
    }
}
