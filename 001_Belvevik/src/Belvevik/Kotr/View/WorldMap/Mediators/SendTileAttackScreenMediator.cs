/*
 * Drives a resource-tile attack screen. Attack and recall requests from the screen go to
 * ResourceTilesService. The constructor, ManualRefresh and each PeriodicUpdate re-read the tile at
 * the screen's target point. If the tile is found, the screen gets the tile and its remaining
 * resources, plus the commander's carry-capacity progress when the tile is occupied by the player
 * and that commander is gathering. Otherwise the screen is told the tile has depleted.
 */
namespace Belvevik.Kotr.View.WorldMap.Mediators
{
	using Belvevik.Kotr.Model;
	using Belvevik.Kotr.Model.ResourceTiles;
	using Belvevik.Kotr.Model.WorldMap;
	using Belvevik.Kotr.View.Mediators;

	public class SendTileAttackScreenMediator : BaseMediator 
	{
		private SendTileAttackScreen _ui;
		private ResourceTile _resTile;

		public SendTileAttackScreenMediator(SendTileAttackScreen ui)
			: base()
		{
			_ui = ui;
			// Each handler is removed before it is added, so it stays attached only once.
			_ui.OnAttack -= AttackTile;
			_ui.OnAttack += AttackTile;
			_ui.OnRecall -= RecallCommander;
			_ui.OnRecall += RecallCommander;
			RegisterEvents();
			ManualRefresh();
		}

		private void RecallCommander(int commanderId)
		{
			ResourceTilesService.RecallCommander(commanderId);
		}

		private void AttackTile(MapPoint point, int withCommanderId, TravelPath path)
		{
			ResourceTilesService.SendCommander(point, withCommanderId, path);
		}

		public override void PeriodicUpdate()
		{
			base.PeriodicUpdate();
			RefreshTileDetails();
		}

		public void ManualRefresh()
		{
			RefreshTileDetails();
		}

		private void RefreshTileDetails()
		{ 
			MapPoint point = _ui.TargetPoint;
			bool stillMine = ResourceTilesService.IsResourceTileAtPos(point.X, point.Y);
			if (stillMine)
			{
				_resTile = ResourceTilesService.GetResourceTileByPos(point.X, point.Y);
				if (_resTile != null)
				{
					// Remaining resources are the total minus the amount collected, for example
					// 500 - 120 gives 380.
					int resourcesLeft = _resTile.Count - _resTile.ResourcesCollected;
					float foragingTired = 0f;
					if (_resTile.State == ResourceTileState.OCCUPIEDBYME)
					{
						CommanderData commander = CommanderService.GetCommander(_resTile.UserInfo.CommanderId);
						if (commander != null && commander.Commander != null && commander.Commander.State == CommanderState.GATHERING)
						{
							foragingTired = commander.CarryCapacityProgress;
						}
					}
					_ui.UpdateTile(_resTile, resourcesLeft, foragingTired);
				}
				else
				{
					// A tile reported at the position but not returned is handled the same way as
					// a missing tile.
					stillMine = false;
				}
			}

			if (!stillMine)
			{
				_ui.TileMustHaveDepleted();
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			_ui.OnAttack -= AttackTile;
			_ui.OnRecall -= RecallCommander;
		}
	}
}
