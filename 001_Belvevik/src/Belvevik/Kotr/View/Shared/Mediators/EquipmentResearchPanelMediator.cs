/*
 * Feeds the equipment research panel. It lists troops that can carry equipment, starts and speeds
 * up research, and reports researcher slot usage from the settlement's queue data. Server
 * responses, research-complete notifications and troop spawn events reach the view through the
 * handlers registered in RegisterEvents. PeriodicUpdate passes the researcher queue to the view on
 * every tick. The troop selector is filled at registration and refilled after each spawn event.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.View.Shared.Mediators
{
	public partial class EquipmentResearchPanelMediator : BaseMediator
	{
		private EquipmentResearchPanel _ui = null;
		
		public EquipmentResearchPanelMediator(EquipmentResearchPanel ui)
		{
			_ui = ui;
		}
		
		public override void RegisterEvents()
		{
			base.RegisterEvents();
			AddContextHandler("s_res", OnEquipmentResponse);
			AddContextHandler( "equipment_researched", OnEquipmentResearchComplete );
			AddContextHandler( "c_res", OnEquipmentSpeedUpResponse );
			AddContextHandler("military_spawn", OnSpawnComplete);	
			_ui.UpdateTroopSelector(MilitaryService.GetTroopPool(true));
		}

		public override void PeriodicUpdate()
		{
			base.PeriodicUpdate();
			_ui.UpdatePendingEquipmentResearch(SettlementService.GetQueueData().ResearcherQueue);
		}

		private void OnSpawnComplete(RoboPuppy.Event evt)
		{
			_ui.UpdateTroopSelector(MilitaryService.GetTroopPool(true));
		}
		
		public UnitSpec GetUnitSpecFromId( int unitId )
		{
			return MilitaryService.GetUnitSpec( unitId );
		}

		public List<UnitInfo> GetUnitsWithEquipment( List<UnitInfo> units )
		{
			// Keeps input order and filters by HasUnitEquipment; capacity is preset to the input
			// count, the largest possible result.
			List<UnitInfo> unitsWithEquipment = new List<UnitInfo>( units.Count );

			for ( int i = 0; i < units.Count; i++ )
			{
				if ( HasUnitEquipment( units[i].Id ) )
				{
					unitsWithEquipment.Add( units[i] );
				}
			}

			return unitsWithEquipment;
		}

		public Resources GetKingdomResources()
		{
			return SettlementService.GetCurrentResources();
		}

		public void SpeedupResearch( int equipmentId )
		{
			// The equipment id is first mapped to its research task id in the queue data, and that
			// task id is what goes to the service.
			int researchTaskId = SettlementService.GetQueueData().GetResearchTaskById( equipmentId );
			MilitaryService.SpeedupResearch( researchTaskId );
		}
		
		public void StartResearchingEquipment( int equipmentId )
		{
			MilitaryService.ResearchEquipment( equipmentId );
		}
		
		public int GetSpeedupCost( int equipmentId )
		{
			return MilitaryService.GetResearchSpeedupCost( equipmentId );
		}

		private void OnEquipmentResponse(Event evt)
		{			
			_ui.NotifyEquipmentResponse();
		}

		private void OnEquipmentSpeedUpResponse(Event evt)
		{
			_ui.NotifyEquipmentSpeedupResponse();
		}
		
		private void OnEquipmentResearchComplete(Event evt)
		{
			NotificationEvent notificationEvent = (NotificationEvent)evt;
			// Here the notification is acknowledged before the id is parsed, so it is acknowledged
			// even if int.Parse throws.
			Dispatch( new AcknowledgeNotificationEvent( notificationEvent.Notification.Uuid ) );
			int equipmentId = int.Parse(notificationEvent.Notification.Attributes["equipment_id"]);		
			_ui.NotifyEquipmentComplete(equipmentId);			
		}

		public QueueItem GetQueueItem(int equipmentId)
		{
			List<QueueItem> researchQueue = SettlementService.GetQueueData().ResearcherQueue;
			foreach (QueueItem qi in researchQueue)
			{
				if (qi.ItemId == equipmentId)
				{
					return qi;
				}
			}
			// Null when no queued research item carries that equipment id.
			return null;
		}

		public Equipment GetEquipmentFromId(int equipmentId)
		{
			return MilitaryService.GetEquipmentFromId(equipmentId);
		}
		
		public int GetFreeSlotsCount()
		{
			QueueData queueData = SettlementService.GetQueueData();
			// e.g. 3 researchers and 1 queued item give 2 free slots.
			return queueData.NumResearchers - queueData.ResearcherQueue.Count;
		}

		public int GetCollectSlotsCount()
		{
			QueueData queueData = SettlementService.GetQueueData();
			int count = 0;
			for( int i = 0; i < queueData.ResearcherQueue.Count; i++ )
			{
				QueueItem item = queueData.ResearcherQueue[i];
				// Only items whose TimeRemaining is exactly zero are counted as ready to collect.
				if ( item.TimeRemaining == 0 )
				{
					count++;
				}
			}
			return count;
		}
	}
}
