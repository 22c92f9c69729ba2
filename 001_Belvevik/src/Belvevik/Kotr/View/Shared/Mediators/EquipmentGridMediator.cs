/*
 * Connects the equipment grid view to the military and settlement services. The view calls the
 * public query and command methods. Server responses and research-complete notifications arrive
 * through the context handlers registered in RegisterEvents and are forwarded to the view.
 * PeriodicUpdate pushes current resources and pending research to the view on every tick. The
 * unlocked equipment list is pushed once at registration and again after each completed research,
 * and the mediator holds no state beyond the view reference.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;
using Belvevik.Shared.Utility;

namespace Belvevik.Kotr.View.Shared.Mediators
{
	public class EquipmentGridMediator : BaseMediator
	{
		private EquipmentGrid _ui = null;

		public EquipmentGridMediator(EquipmentGrid ui)
		{
			_ui = ui;
		}

		public override void RegisterEvents()
		{
			base.RegisterEvents();
			AddContextHandler("s_res", OnEquipmentResponse);
			AddContextHandler( "equipment_researched", OnEquipmentResearchComplete );
			AddContextHandler( "c_res", OnEquipmentSpeedUpResponse );
			// Pushed at once so the grid shows unlocked items before any research notification
			// arrives.
			UpdateUnlockedEquipment();
		}

		public override void PeriodicUpdate()
		{
			_ui.UpdateCurrentResources(SettlementService.GetCurrentResources());
			_ui.UpdatePendingEquipmentResearch(MilitaryService.GetPendingResearch());
		}

		public List<Equipment> GetEquipmentForTroop(int unitId, EquipmentType equipmentType)
		{
			return MilitaryService.GetEquipmentForTroop( unitId, equipmentType );
		}

		private void UpdateUnlockedEquipment()
		{
			_ui.UpdateUnlockedEquipment(MilitaryService.GetUnlockedEquipmentIds());
		}

		public Equipment GetEquipmentFromId(int equipmentId)
		{
			return MilitaryService.GetEquipmentFromId(equipmentId);
		}

		public void SpeedupResearch(int equipmentId)
		{
			MilitaryService.SpeedupResearch(equipmentId);
		}

		public int GetMaxEquipmentWeightForUnit(int unitId)
		{
			// Weight capacity for a unit is read straight from its spec's EquipmentPoints value.
			return MilitaryService.GetUnitSpec(unitId).EquipmentPoints;
		}

		public int GetEquipmentLevelFromId(int unitId)
		{
			return MilitaryService.GetEquipmentLevelFromId(unitId);
		}

		public void StartResearchingEquipment(int equipmentId)
		{
			MilitaryService.ResearchEquipment(equipmentId);
		}

		public int GetSpeedupCost(int equipmentId)
		{
			return MilitaryService.GetResearchSpeedupCost(equipmentId);
		}

		public int GetResearchTaskId(int itemId)
		{
			return SettlementService.GetQueueData().GetResearchTaskById(itemId);
		}

		private void OnEquipmentResponse(Event evt)
		{			
			_ui.NotifyEquipmentResponse();
		}

		private void OnEquipmentSpeedUpResponse(Event evt)
		{
			_ui.NotifyEquipmentSpeedupResponse();
		}

		// This method is called when the server sends a message saying that some equipment item has just been fully researched. We then
		// refresh our list of unlocked equipment.
		private void OnEquipmentResearchComplete(Event evt)
		{
			NotificationEvent notificationEvent = (NotificationEvent)evt;
			// int.Parse throws if the equipment_id attribute is not a valid integer, so nothing
			// after this line runs in that case.
			int equipmentId = int.Parse(notificationEvent.Notification.Attributes["equipment_id"]);
			_ui.NotifyResearchComplete(equipmentId);
			// The notification is acknowledged by its Uuid only after the view has been told about
			// the finished item.
			Dispatch( new AcknowledgeNotificationEvent( notificationEvent.Notification.Uuid ) );
			UpdateUnlockedEquipment();
		}

		public bool IsEquipmentResearching(int equipmentId)
		{
			return MilitaryService.IsEquipmentResearching(equipmentId);
		}
		
		public void ForceUpdateResearchProgress()
		{
			_ui.UpdatePendingEquipmentResearch(MilitaryService.GetPendingResearch());
		}

		public bool IsResearchPermitted()
		{
			// Research is allowed only while fewer tasks are queued than there are researchers;
			// e.g. 2 queued items with 2 researchers returns false, and 1 queued with 2 returns
			// true.
			return SettlementService.GetQueueData().ResearcherQueue.Count < SettlementService.GetQueueData().NumResearchers;
		}
	}
}
