/*
 * Forwards attack requests from a SendPVEAttackScreen to PveService.InitiateAttack. The screen's
 * OnAttack handler is attached on construction and detached in OnDestroy.
 */
namespace Belvevik.Kotr.View.WorldMap.Mediators
{
	using Belvevik.Kotr.Model.WorldMap;
	using Belvevik.Kotr.View.Mediators;

	public class SendPVPAttackScreenMediator : BaseMediator 
	{
		private SendPVEAttackScreen _ui;

		public SendPVPAttackScreenMediator(SendPVEAttackScreen ui)
			: base()
		{
			_ui = ui;
			_ui.OnAttack -= AttackPVE;
			_ui.OnAttack += AttackPVE;
			RegisterEvents();
		}

		private void AttackPVE(MapPoint point, int withCommanderId, TravelPath path)
		{
			PveService.InitiateAttack(point, withCommanderId, path);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			_ui.OnAttack -= AttackPVE;
		}
	}
}
