using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.View.Settlement.UI.API;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
	/// <summary>
	/// Keeps the civic panel's workers, population cap and worker recruitment up to date on each
	/// periodic update.
	/// </summary>
	public class CivicPanelMediator : BaseMediator
	{
		private ICivicPanel _ui;

		public CivicPanelMediator(ICivicPanel ui)
		{
			_ui = ui;
			RegisterEvents();
			PeriodicUpdate();
		}

		/// <summary>
		/// The progress shown is that of the first recruitment task; with none it is 0.
		/// </summary>
		public override void PeriodicUpdate()
		{
			List<PendingTask> tasks = WorkerService.CurrentRecruitmentTasks();
			float progress = tasks.Count > 0 ? tasks[0].PercentComplete : 0f;
			long? timeRemaining = WorkerService.GetTotalRecruitmentTimeLeft();
			_ui.SetAll(progress, timeRemaining ?? 0, WorkerService.GetTotalNumWorkers(), WorkerService.GetPopulationCap());
		}
	}
}
