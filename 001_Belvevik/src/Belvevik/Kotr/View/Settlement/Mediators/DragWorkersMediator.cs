using System.Collections.Generic;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.View.Settlement.Events;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
	/// <summary>
	/// Mediator of the workers overlay: fills its slot rows from the district and worker services and
	/// sends the overlay's new worker counts to the server.
	/// </summary>
	public class DragWorkersMediator : BaseMediator
	{
		private WorkerSettlementManager _ui;

		public DragWorkersMediator(WorkerSettlementManager ui)
		{
			_ui = ui;
		}

		public override void RegisterEvents()
		{
			base.RegisterEvents();
			AddUiHandler(_ui, SubmitSettlementWorkersChangedEvent.TYPE, HandleSubmitWorkers);
			AddContextHandler("MODIFY_WORKERS_RESPONSE", HandleModifyWorkersResponse);
		}

		private void HandleSubmitWorkers(Event evt)
		{
			Dispatch(new ModifyWorkersEvent(((SubmitSettlementWorkersChangedEvent)evt).Allocations));
		}

		private void HandleModifyWorkersResponse(Event evt)
		{
			if (!((ResponseEvent)evt).Error)
			{
				_ui.SuccessChangeToDistrictWorkers();
			}
		}

		/// <summary>
		/// The idle workers are the population less the workers placed in the districts.
		/// </summary>
		public void UpdateFromModel()
		{
			Dictionary<string, int> workerCounts = DistrictService.GetWorkerCounts();
			int population = WorkerService.GetTotalNumWorkers();
			int assigned = 0;
			foreach (int count in workerCounts.Values)
			{
				assigned += count;
			}
			_ui.UpdateFromModel(DistrictService.GetWorkerCaps(), workerCounts, population - assigned, population, WorkerService.GetMaxUnemployed(), WorkerService.GetPopulationCap());
		}
	}
}
