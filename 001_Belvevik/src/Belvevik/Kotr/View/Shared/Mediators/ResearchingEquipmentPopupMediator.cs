/*
 * Shows the remaining research time for one equipment item in a popup. Each periodic update looks
 * up that item's pending research task and pushes the derived time to the popup.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;


namespace Belvevik.Kotr.View.Shared.Mediators
{
	public class ResearchingEquipmentPopupMediator : BaseMediator
	{
		private ResearchingEquipmentPopup _ui;
		private int _equipmentId;

		public ResearchingEquipmentPopupMediator(ResearchingEquipmentPopup ui, int equipmentId)
		{
			_ui = ui;
			_equipmentId = equipmentId;
		}

		public override void RegisterEvents ()
		{
			base.RegisterEvents ();
		}

		public override void PeriodicUpdate ()
		{
			// Stays 0 when no pending task matches, and when several match the last one wins; the
			// int cast truncates, so 66.7 becomes 66.
			int timeRemaining = 0;
			foreach(PendingTask pendingTask in MilitaryService.GetPendingResearch())
			{
				if(pendingTask.ItemId == _equipmentId)
				{
					// Time left is taken as (1 - Progress) times Duration, e.g. (1 - 0.25) * 400 = 300.
					timeRemaining = (int)((1 - pendingTask.Progress)*pendingTask.Duration);
				}
			}
			_ui.SetTimeRemaining(timeRemaining);
		}
	}
}
