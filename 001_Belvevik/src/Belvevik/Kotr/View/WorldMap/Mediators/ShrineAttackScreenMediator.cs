/*
 * Ties a shrine attack screen to the tile, commander, info and buff services. The constructor
 * wires the screen's attack and recall events to service calls that send or recall a commander,
 * then refreshes once. PeriodicUpdate repeats that refresh: it finds the shrine tile at the
 * screen's target point and passes it to the screen with a carry fill value. OnDestroy detaches
 * both handlers.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Buffs;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.View.Mediators;

namespace Belvevik.Kotr.View.WorldMap.Mediators
{
	public class ShrineAttackScreenMediator : BaseMediator
	{
		public delegate void ShrineDataCallback(ShrineInfo shrineInfo, KingdomInfo kingdomInfo, string userId, AllianceInfo allianceInfo);

		private ShrineAttackScreen _ui;

		private ConquerableTile _conqTile;

		public ShrineAttackScreenMediator(ShrineAttackScreen ui)
		{
			_ui = ui;
			// Removing before adding keeps a handler from being attached twice to the same screen.
			_ui.OnAttack -= AttackTile;
			_ui.OnAttack += AttackTile;
			_ui.OnRecall -= RecallCommander;
			_ui.OnRecall += RecallCommander;
			RegisterEvents();
			ManualRefresh();
		}

		public void RequestShrineData(ConquerableTile tile, ShrineDataCallback callback)
		{
			// Nothing is requested without a callback or for a tile with an empty CID. The service
			// result is reshaped so the caller also receives the shrine's UserId.
			if (callback != null && !string.IsNullOrEmpty(tile.CID))
			{
				InfoAggregratorService.GetAggregateShrineInfo(tile.CID, delegate(string shrineId, ShrineInfo sinfo, KingdomInfo kinfo, AllianceInfo ainfo)
				{
					callback.Invoke(sinfo, kinfo, sinfo.UserId, ainfo);
				}, false);
			}
		}

		private void RecallCommander(int commanderId)
		{
			ConquerableTilesService.RecallCommander(commanderId);
		}

		private void AttackTile(MapPoint point, int withCommanderId, TravelPath path)
		{
			ConquerableTilesService.SendCommander(point, withCommanderId, path);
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
			MapPoint targetPoint = _ui.TargetPoint;
			Refresh();
			_conqTile = ConquerableTilesService.GetShrineTileByPos(targetPoint.X, targetPoint.Y);
			if (_conqTile != null)
			{
				// Fill stays 0 unless the tile is occupied by the player and its commander is
				// idle. In that case the commander's carry progress is shown.
				float fill = 0f;
				if (_conqTile.State == ConquerableTileState.OCCUPIEDBYME)
				{
					CommanderData commander = CommanderService.GetCommander(_conqTile.UserInfo.CommanderId);
					if (commander != null && commander.Commander != null && commander.Commander.State == CommanderState.IDLE)
					{
						fill = commander.CarryCapacityProgress;
					}
				}
				_ui.UpdateTile(_conqTile, fill);
			}
		}

		public List<Buff> GetBuffsFromShrine(ShrineInfo info)
		{
			List<int> typeIds;
			(typeIds = new List<int>()).Add((int)info.Type);
			return BuffService.GetBuffs(null, null, null, typeIds);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			_ui.OnAttack -= AttackTile;
			_ui.OnRecall -= RecallCommander;
		}
	}
}
