using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.View.Settlement.UI.API;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
	/// <summary>
	/// Keeps the keep panel's idle troops and troop recruitment up to date on each periodic update.
	/// </summary>
	public class KeepPanelMediator : BaseMediator
	{
		private IKeepPanel _ui;

		public KeepPanelMediator(IKeepPanel ui)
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
			List<PendingTask> tasks = MilitaryService.CurrentRecruitmentTasks();
			float progress = tasks.Count > 0 ? tasks[0].PercentComplete : 0f;
			long? timeRemaining = MilitaryService.GetTotalRecruitmentTimeRemaining();
			_ui.SetAll(MilitaryService.GetTotalPooledTroops(), progress, MilitaryService.GetTotalTroopsRecruiting(), timeRemaining ?? 0);
		}
	}
}
