using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.View.Shared.Mediators
{
	public partial class EquipmentResearchPanelMediator
	{
		/// <summary>
		/// True when the unit can carry at least one item of any equipment type.
		/// </summary>
		private bool HasUnitEquipment(int unitId)
		{
			return MilitaryService.GetEquipmentForTroop(unitId, EquipmentType.WEAPON).Count > 0
				|| MilitaryService.GetEquipmentForTroop(unitId, EquipmentType.ARMOUR).Count > 0
				|| MilitaryService.GetEquipmentForTroop(unitId, EquipmentType.SHIELD).Count > 0
				|| MilitaryService.GetEquipmentForTroop(unitId, EquipmentType.BAG).Count > 0;
		}
	}
}
