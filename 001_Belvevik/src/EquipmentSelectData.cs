/*
 * Describes an equipment choice: unit slot, unit spec, slot index and unit count.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;

public struct EquipmentSelectData
{
    public IUnitSlot unitSlot;
    public UnitSpec unitSpec;
    public int slotIndex;
    public int unitCount;
}
