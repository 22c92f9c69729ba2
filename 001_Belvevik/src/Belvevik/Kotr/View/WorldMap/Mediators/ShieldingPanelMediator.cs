/*
 * Keeps a shield panel in step with the settlement shield. On construction, ManualRefresh and each
 * PeriodicUpdate, it shows the remaining shield time when the settlement is shielded and hides it
 * otherwise. Nothing changes while SettlementService is null.
 */
namespace Belvevik.Kotr.View.WorldMap.Mediators
{
	using Belvevik.Kotr.Api;
	using Belvevik.Kotr.Context.Events;
	using Belvevik.Kotr.Model;
	using Belvevik.Kotr.Model.WorldMap;
	using Belvevik.Kotr.View.Mediators;
	using Belvevik.Kotr.View.WorldMap.UI.API;
	using Belvevik.RoboPuppy;

	public class ShieldingPanelMediator : BaseMediator
	{
		private ShieldedPanel _ui;

		public ShieldingPanelMediator(ShieldedPanel ui)
			: base()
		{
			_ui = ui;
			
			RegisterEvents();
			ManualRefresh();
		}

		public override void PeriodicUpdate()
		{
			base.PeriodicUpdate();
			UpdateShieldTime();
		}

		public void ManualRefresh()
		{
			UpdateShieldTime();
		}

		private void UpdateShieldTime()
		{
			if (SettlementService != null)
			{
				if (SettlementService.Shielded())
				{
					_ui.ShowShieldTime(true);
					_ui.UpdateShieldTime(SettlementService.ShieldTimeLeft());
				}
				else
				{
					_ui.ShowShieldTime(false);
				}
			}
		}
	}
}
