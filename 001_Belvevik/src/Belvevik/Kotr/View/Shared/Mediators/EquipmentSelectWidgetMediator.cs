/*
 * Backs the equipment selection widget with lookups from the military and settlement services:
 * per-troop equipment, unit stats with a given loadout, research progress and unlock state. It
 * listens only for research-complete notifications. On each one it refreshes the widget's unlocked
 * list and reports the finished id. PeriodicUpdate hands the researcher queue to the widget.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.View.Shared.Mediators
{
	public class EquipmentSelectWidgetMediator : BaseMediator
	{
		private EquipmentSelectWidget _ui = null;
		
		public EquipmentSelectWidgetMediator(EquipmentSelectWidget ui)
		{
			_ui = ui;
		}
		
		public override void RegisterEvents()
		{
			base.RegisterEvents();
			AddContextHandler( "equipment_researched", OnEquipmentResearchComplete );
			UpdateUnlockedEquipment();
		}

		public override void PeriodicUpdate()
		{
			_ui.UpdatePendingEquipmentResearch(SettlementService.GetQueueData().ResearcherQueue);
		}

		public List<Equipment> GetEquipmentForTroop(int unitId, EquipmentType equipmentType)
		{
			return MilitaryService.GetEquipmentForTroop( unitId, equipmentType );
		}

		private void UpdateUnlockedEquipment()
		{
			_ui.UpdateUnlockedEquipment();
		}

		public Equipment GetEquipmentFromId(int equipmentId)
		{
			return MilitaryService.GetEquipmentFromId(equipmentId);
		}

		public int GetMaxEquipmentWeightForUnit(int unitId)
		{
			return MilitaryService.GetUnitSpec(unitId).EquipmentPoints;
		}

		public int GetEquipmentLevelFromId(int unitId)
		{
			return MilitaryService.GetEquipmentLevelFromId(unitId);
		}

		public int GetResearchTaskId(int itemId)
		{
			return SettlementService.GetQueueData().GetResearchTaskById(itemId);
		}
		
		private void OnEquipmentResearchComplete(Event evt)
		{
			// Unlike the other equipment mediators, this handler does not acknowledge the
			// notification, and it refreshes the unlocked list before the id is parsed.
			UpdateUnlockedEquipment();
			NotificationEvent notificationEvent = (NotificationEvent)evt;
			int equipmentId = int.Parse(notificationEvent.Notification.Attributes["equipment_id"]);			
			_ui.NotifyEquipmentComplete(equipmentId);			
		}
		
		public bool IsEquipmentResearching(int equipmentId)
		{
			return MilitaryService.IsEquipmentResearching(equipmentId);
		}

		public float GetEquipmentResearchProgress(int equipmentId)
		{
			List<PendingTask> researches = MilitaryService.GetPendingResearch();
			foreach (PendingTask research in researches)
			{
				if (research.ItemId == equipmentId)
				{
					return research.Progress;
				}
			}
			// Zero when no pending research task matches, which also covers items whose research
			// has not started.
			return 0f;
		}

		public UnitStats GetUnitStatsWithEquipment(int unitId, List<int> assignedEquipment)
		{
			return MilitaryService.GetUnitStatsWithEquipment(unitId, assignedEquipment);
		}

		public bool IsUnlocked(int equipmentId)
		{
			// The unlocked ids are fetched anew and scanned linearly on every call.
			int[] unlockedEquipmentIds = MilitaryService.GetUnlockedEquipmentIds();
			bool unlocked = false;
			for (int i = 0; i < unlockedEquipmentIds.Length; i++)
			{
				if (unlockedEquipmentIds[i] == equipmentId)
				{
					unlocked = true;
					break;
				}
			}
			return unlocked;
		}

		public bool IsUpgradeable(Equipment equipment) {
			// Upgradeable means the prerequisite is unlocked and the item itself is not; e.g. with
			// prerequisite 4 unlocked and item 5 locked this returns true.
			return IsUnlocked(equipment.PreReqId) && !IsUnlocked(equipment.Id);
		}
	}
}
