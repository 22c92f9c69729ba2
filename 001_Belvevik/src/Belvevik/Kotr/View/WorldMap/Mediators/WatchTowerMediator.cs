/*
 * Runs a watchtower panel. It pushes the kingdom location and watch radius, the current and next
 * level data, the build or remaining time, progress and the gold completion cost to the UI. It
 * also turns the UI's start and speed-up callbacks into district-upgrade and queue-speedup
 * requests. Refreshes happen in the constructor, on ManualRefresh and on every PeriodicUpdate.
 * Upgrade responses arrive as context events keyed "s_upg" and "c_upg", and _speedUpStarted links
 * a speed-up request to the later response that decides whether completion is reported. OnDestroy
 * clears both UI callbacks by passing null.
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
	using Belvevik.Shared.Utility;
	using Belvevik.Shared.Utility.Locale;
	using System.Collections.Generic;

	public class WatchTowerMediator : BaseMediator
	{
		protected IWatchTowerUI _ui;
		/// <summary>
		/// Set when a speed-up request is sent, and cleared once completion has been reported to
		/// the UI.
		/// </summary>
		private bool _speedUpStarted = false;
		/// <summary>
		/// Last position and radius sent to the UI. The UI is updated again only when either one
		/// changes, and ManualRefresh sets the point to null to force a resend.
		/// </summary>
		private MapPoint _cachedPoint;
		private float _cachedRadius;

		public WatchTowerMediator(IWatchTowerUI ui)
			: base()
		{
			_ui = ui;

			ManualRefresh();
			_ui.AddCallbackForStartUpgrade(StartUpgrade);
			_ui.AddCallbackForSpeedupUpgrade(SpeedupUpgrade);
			RegisterEvents();
		}

		public override void RegisterEvents()
		{
			base.RegisterEvents();
			AddContextHandler("s_upg", HandleUpgradeDistrictResponse);
			AddContextHandler("c_upg", HandleSpeedupQueueItemResponse);
			AddContextHandler("c_upg", HandleUpgradeDistrictCompleteResponse);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			_ui.AddCallbackForStartUpgrade(null);
			_ui.AddCallbackForSpeedupUpgrade(null);
		}

		private void HandleSpeedupQueueItemResponse(Event evt)
		{
			UpgradeCollectedResponse response = (UpgradeCollectedResponse)evt;
			if (!response.Error)
			{
				// The speed-up counts as finished only when no builder queue item still belongs to
				// the watchtower district. For example, if one watchtower item is still queued,
				// completion is not shown and the flag stays set.
				bool watchTowerUpgrading = false;

				//Make sure that the watchTower was not queued for invalid reasons
				List<QueueItem> builderItems = SettlementService.GetQueueData().BuilderQueue;//get the builderqueue
				foreach (QueueItem item in builderItems)//check each item in the builder queue
				{
					if (SettlementService.GetWatchTowerDistrictId().Equals(item.DistrictId))//if its the right district
					{
						watchTowerUpgrading = true;//then its upgrading
						break;
					}
				}

				if (_speedUpStarted && !watchTowerUpgrading)
				{
					_ui.UpgradeCompleted();
					_speedUpStarted = false;
				}
			}
			// The UI is reset and refreshed after every such response, including error responses.
			_ui.ResetUI();
			ManualRefresh();
		}

		private void HandleUpgradeDistrictCompleteResponse(Event evt)
		{
			UpgradeCollectedResponse response = (UpgradeCollectedResponse)evt;
			if (!response.Error)
			{
				if (response.DistrictId.Equals(SettlementService.GetWatchTowerDistrictId()))
				{
					_ui.UpgradeCompleted();
				}
			}
		}

		private void HandleUpgradeDistrictResponse(Event evt)
		{
			UpgradeStartedResponse response = (UpgradeStartedResponse)evt;

			//Just get a confirmation that the watchTower was queued
			if (!response.Error)
			{
				if (response.DistrictId.Equals(SettlementService.GetWatchTowerDistrictId()))
				{
					_ui.UpgradeStarted();
				}
			}
		}

		private IUpgradeQuery GetNextUpgradeQuery()
		{
			// A next level of -1 means no further upgrade exists, so no query is built.
			if (SettlementService.GetNextWatchTowerLevel() != -1)
			{
				return DistrictService.GetUpgrade(SettlementService.GetWatchTowerDistrictId(), SettlementService.GetNextWatchTowerUpgradeId());
			}
			else
			{
				return null;
			}
		}

		private void StartUpgrade()
		{
			// An upgrade is requested only when a next level exists and differs from the current
			// level. Otherwise UpgradeInvalidException is thrown to whoever invoked the UI
			// callback.
			if (SettlementService.GetNextWatchTowerLevel() != -1 && SettlementService.GetWatchTowerLevel() != SettlementService.GetNextWatchTowerLevel())
			{
				DistrictService.UpgradeDistrict(SettlementService.GetWatchTowerDistrictId(), SettlementService.GetNextWatchTowerUpgradeId());
			}
			else
			{
				throw new UpgradeInvalidException("WatchTowerMediator: No more upgrades available for watchtower.");
			}
		}

		public bool IsBuildingAllowed()
		{
			// Building is allowed while the builder queue holds fewer items than there are
			// builders. For example, 2 builders and 1 queued item gives true.
			return SettlementService.GetQueueData().NumBuilders > SettlementService.GetQueueData().BuilderQueue.Count;
		}

		private void SpeedupUpgrade()
		{
			List<QueueItem> builderItems = SettlementService.GetQueueData().BuilderQueue;//get the builderqueue
			foreach (QueueItem item in builderItems)//check each item in the builder queue
			{
				// Only the first watchtower item in the builder queue is considered, and the loop
				// stops after it whether or not the speed-up was sent.
				if (SettlementService.GetWatchTowerDistrictId().Equals(item.DistrictId))//if its the right district
				{
					// With enough premium currency the speed-up is sent and the flag is set.
					// Otherwise a confirm-only alert with localized get-gold text is shown.
					if (SettlementService.GetCurrentResources().PremiumCurrency >= item.GoldCompletionCost)
					{
						// The queue item's id is mapped to a build task id through the queue data
						// before the speed-up is requested.
						SettlementService.SpeedupQueueItem(QueueData.QueueType.BUILDER, GetBuildTaskId(item.ItemId));
						_speedUpStarted = true;
					}
					else
					{
						Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("get_gold_title"),
										L10NUtils.Localize("get_gold_body"));
					}
					break;
				}
			}
		}

		public int GetBuildTaskId(int itemId)
		{
			return SettlementService.GetQueueData().GetBuildTaskById(itemId);
		}

		public override void PeriodicUpdate()
		{
			RefreshWatchTowerUI();
		}

		public void ManualRefresh()
		{
			_cachedPoint = null;
			RefreshWatchTowerUI();
		}

		private void RefreshWatchTowerUI()
		{
			MapPoint ourKingdomLocation = WorldMapService.GetOurKingdomLocation();
			if (ourKingdomLocation == null) return;
			WatchTowerDesc data = SettlementService.GetWatchTowerDesc(SettlementService.GetWatchTowerLevel());
			// The position and radius are resent on the first refresh, when the kingdom location
			// changes, or when the radius for the current level changes.
			if (_cachedPoint == null || !_cachedPoint.Equals(ourKingdomLocation) || _cachedRadius != data.Radius)
			{
				_cachedPoint = ourKingdomLocation;
				_cachedRadius = data.Radius;
				_ui.UpdatePositionRadius(ourKingdomLocation, data.Radius);
			}

			int nextLevel = SettlementService.GetNextWatchTowerLevel();
			WatchTowerDesc nextData = null;
			IUpgradeQuery nextUpgradeQuery = null;

			if (nextLevel != -1)//we have something to fill in
			{
				nextData = SettlementService.GetWatchTowerDesc(SettlementService.GetNextWatchTowerLevel());
				nextUpgradeQuery = GetNextUpgradeQuery();
			}

			// When there is no next level, the next-level data falls back to the current level, so
			// the UI receives identical current and next values.
			if (nextData == null)
			{
				nextData = data;
			}

			string districtId = SettlementService.GetWatchTowerDistrictId();
			bool isWatchTowerUpgrading = DistrictService.IsUpgrading(districtId);
			long timeLeft = 0;
			int completionCost = 0;
			float percentComplete = -1f;
			// While upgrading, the remaining time and percent come from the first active upgrade
			// task, and the gold cost from the first watchtower builder item. Otherwise the time
			// is the next upgrade's build time, or 0 if there is none, and percent stays -1.
			if (isWatchTowerUpgrading)
			{
				List<PendingTask> data2 = DistrictService.GetActiveUpgrades(districtId);
				List<QueueItem> items = SettlementService.GetQueueData().BuilderQueue;
				foreach(QueueItem item in items)
				{
					if (SettlementService.GetWatchTowerDistrictId().Equals(item.DistrictId))
					{
						completionCost = item.GoldCompletionCost;
						break;
					}
				}
				timeLeft = data2[0].RemainingTime;
				percentComplete = data2[0].PercentComplete;
			}
			else if (nextUpgradeQuery != null)
			{
				timeLeft = nextUpgradeQuery.BuildTime;
			}

			Resources currentResources = SettlementService.GetCurrentResources();

			_ui.UpdateUpgradeInfo(data.Level, data.Radius, nextData.Level, nextData.Radius, timeLeft,
					percentComplete, nextUpgradeQuery, currentResources, completionCost);

		}
	}
}
