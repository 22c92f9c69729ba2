/*
 * Caches the player's kingdom, resources, task queue and static specs from each model passed to
 * Update, then answers UI queries from those references and turns player actions into events
 * dispatched on the context. Update must run before the getters, since most of them read Kingdom,
 * Resources or Config directly. Repair requests scan the listed district ids through the district
 * service and hand the work to Unity coroutines that dispatch one repair event per second. The
 * watchtower helpers share a -1 level sentinel: the next-level getter returns it at the cap and
 * the description builder maps it to null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Belvevik.RoboPuppy;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;

using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.ResourceTiles;

using Belvevik.Kotr.Api;

using Belvevik.Kotr.Utility;

using UnityEngine;

using Resources = Belvevik.Kotr.Model.Resources;

namespace Belvevik.Kotr.Service
{
	public class SettlementService: BaseService, IModelService, ISettlementService
	{
		/// <summary>
		/// The fixed set of district ids scanned by both repair methods; ids not added here, such
		/// as "WATCHTOWER", are never checked. GetDistrictList hands out this same list instance,
		/// so a caller that changes it changes what the repairs scan.
		/// </summary>
		private List<string> _districtIdList;
		/// <summary>
		/// Shared by GetNextWatchTowerLevel and GetWatchTowerRadius; reaching it switches both to
		/// their top-level branch.
		/// </summary>
		public const int MAX_WATCHTOWER_LEVEL = 20;
		
		public SettlementService(Belvevik.RoboPuppy.Context context) : base(context)
		{
			_districtIdList = new List<string>();
			_districtIdList.Add("FOOD_PRODUCTION");
			_districtIdList.Add("TIMBER_PRODUCTION");
			_districtIdList.Add("STONE_PRODUCTION");
			_districtIdList.Add("ORE_PRODUCTION");
			_districtIdList.Add("KEEP");
		}
		
		private Kingdom Kingdom { get; set; }
		
		private Resources Resources { get; set; }
		
		private TaskQueue PendingTasks { get; set; }
		
		private Dictionary<String, DistrictSpec> DistrictSpecs { set; get; }
		
		private Config Config { get; set; }
		
		public NotificationProcessor NotificationProcessor { get; set; }
		
		private IWorldMapService WorldMapService { get; set; }
		
		public List<string> GetDistrictList()
		{
			return _districtIdList;
		}
		
		public Dictionary<string, ObjectiveSpec> ObjectiveSpecs { get; set; }
		
		/// <summary>
		/// Stores references taken from the model. The world map service is fetched from the global
		/// context here, so GetOurKingdomInfo depends on this having run.
		/// </summary>
		public override void Update(KotrModel model)
		{
			Kingdom = model.Kingdom;
			Resources = model.Resources;
			PendingTasks = model.PendingTasks;
			DistrictSpecs = model.StaticModel.DistrictSpecs;
			Config = model.StaticModel.Config;
			NotificationProcessor = model.NotificationProcessor;
			WorldMapService = (IWorldMapService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.WORLDMAP_SERVICE);
			ObjectiveSpecs = model.StaticModel.ObjectiveSpecs;
		}
		
		public void EnableNotifications()
		{
			NotificationProcessor.Enabled = true;
		}
		
		public long GetShieldTimeRemaining()
		{
			return Kingdom.ShieldTimeLeft;
		}
		
		public bool IsProtected()
		{
			return Kingdom.Protected;
		}
		
		public Resources GetCurrentResources()
		{
			return Resources;
		}

		public string GetKingdomName()
		{
			return Kingdom.Name;
		}
		
		public string GetRaceId()
		{
			return Kingdom.RaceSpec.Id;
		}

		public string GetUserId()
		{
			return Kingdom.UserId;
		}
		
		public QueueData GetQueueData()
		{
			// Returns null rather than throwing when called before Update has supplied a kingdom
			// and config.
			if (Kingdom == null || Config == null)
				return null;
			
			return new QueueData(Kingdom, PendingTasks, Config);
		}
		
		public void CollectTaskItem(QueueData.QueueType queue, int id)
		{
			AwkTaskEvent evt = new AwkTaskEvent(queue, id);
			Context.Dispatch( evt );
		}

		public void UnlockQueueSlot(QueueData.QueueType type)
		{
			UnlockQueueSlotEvent evt = new UnlockQueueSlotEvent(type);
			Context.Dispatch(evt);
		}
		
		public void SpeedupQueueItem(QueueData.QueueType type, int taskId)
		{
			SpeedupTaskEvent evt = new SpeedupTaskEvent(type, taskId);
			Context.Dispatch(evt);
		}

		public ResourceQuery QueryResources(ResourceBundle actionCost)
		{
			return new ResourceQuery(Resources, actionCost.Silver, actionCost.Ore, actionCost.Food, actionCost.Stone, actionCost.Timber, actionCost.Workers);
		}
		
		public int GetTotalXP()
		{
			return Kingdom.XP;
		}
		
		public int GetLevel()
		{
			return Kingdom.Level;
		}

		public string GetAlliance()
		{
			return Kingdom.Alliance;
		}
		
		public int GetLevelXPStart()
		{
			return Kingdom.LevelXPStart;
		}

		public int GetLevelXPEnd()
		{
			return Kingdom.LevelXPEnd;
		}
		
		public int GetTutorialStage()
		{
			return Kingdom.TutorialStage;
		}

		public Dictionary<string, UnclaimedReward> GetUnclaimedRewards()
		{
			return Kingdom.UnclaimedRewards;
		}
		
		public Objective GetCurrentObjective()
		{
			Dictionary<string, Objective> objectives = Kingdom.CurrentObjectives;
			if (objectives != null)
			{
				// just return the first one
				foreach (Objective objective in objectives.Values)
				{
					return objective;
				}
			}
			
			// Reached when the kingdom has no objective dictionary or it is empty.
			return null;
		}
		
		public int GetWatchTowerLevel()
		{
			return Kingdom.WatchtowerLevel;
		}
		
		public String GetWatchTowerDistrictId()
		{
			return "WATCHTOWER";
		}

		/// <summary>
		/// Formats whatever GetNextWatchTowerLevel returns, including its -1 sentinel; level 7
		/// gives "TOWER_lvl_8".
		/// </summary>
		public String GetNextWatchTowerUpgradeId()
		{
			return String.Format("TOWER_lvl_{0}", GetNextWatchTowerLevel());
		}
		
		/// <summary>
		/// Returns -1 once the kingdom is at or above MAX_WATCHTOWER_LEVEL, which GetWatchTowerDesc
		/// treats as no further level.
		/// </summary>
		public int GetNextWatchTowerLevel()
		{
			if (Kingdom.WatchtowerLevel >= SettlementService.MAX_WATCHTOWER_LEVEL)
			{
				return -1;
			}
			
			return Kingdom.WatchtowerLevel + 1;
		}
		
		/// <summary>
		/// Only the radius depends on the level; both ratios come straight from Config.
		/// </summary>
		public WatchTowerDesc GetWatchTowerDesc(int watchTowerLevel)
		{
			if (watchTowerLevel == -1)
			{
				return null;
			}
			WatchTowerDesc desc = new WatchTowerDesc();
			desc.Radius = GetWatchTowerRadius(watchTowerLevel);
			desc.Level = watchTowerLevel;
			desc.Ratio0 = GetWatchTowerRatio(0);
			desc.Ratio1 = GetWatchTowerRatio(1);
		
			return desc;
		}
		
		private float GetWatchTowerRadius(int watchTowerLevel)
		{
			// Below the cap the radius is the level plus 4, so level 19 gives 23. At or above it
			// the offset is 5, so level 20 gives 25 rather than 24.
			if (watchTowerLevel < SettlementService.MAX_WATCHTOWER_LEVEL)
			{
				return watchTowerLevel + 4;
			}
			
			return watchTowerLevel + 5;
		}
		
		private float GetWatchTowerRatio(int ratioN)
		{
			if (ratioN == 0)
			{
				return Config.WatchTowerRadiusRatio0;
			}
			return Config.WatchTowerRadiusRatio1;
		}
		
		public int GetBuildingRating()
		{
			return Kingdom.BuildingRating;
		}
		
		public CustomDateTime GetShieldExpiryLocal()
		{
			return Kingdom.ShieldExpiryLocal;
		}
		
		public long ShieldTimeLeft()
		{
			return Kingdom.ShieldTimeLeft;
		}
		
		public bool Shielded()
		{
			return Kingdom.Shielded;
		}
		
		public bool IsSigilConfigured()
		{
			return !String.IsNullOrEmpty(Kingdom.SigilConfig);
		}
		
		public string GetOurSigilConfig()
		{
			return Kingdom.SigilConfig;
		}
		
		public void SkipTutorial ()
		{
			SkipTutorialEvent evt = new SkipTutorialEvent();
			Context.Dispatch(evt);
		}
		
		/// <summary>
		/// Fills the caller's KingdomInfo from the cached kingdom plus our map location. It passes
		/// the server-side shield expiry, not the local one that GetShieldExpiryLocal exposes.
		/// </summary>
		public void GetOurKingdomInfo(ref KingdomInfo info)
		{
			info.ExplicitSetAll(
				WorldMapService.GetOurKingdomLocation(),
				GetKingdomName(),
				GetBuildingRating(),
				GetOurSigilConfig(),
				Kingdom.ShieldExpiryServer,
				GetLevel(),
				GetAlliance(),
				IsProtected()
			);
		}
		
		public string GetOurAllianceId()
		{
			return Kingdom.Alliance;
		}
		
		/// <summary>
		/// Collects the damaged upgrades of each listed district, skipping districts with none, and
		/// starts the batch coroutine only when something needs repair. GetDamagedUpgrades must
		/// return a list, because its Count is read without a null check.
		/// </summary>
		public void RepairAllBuildings()
		{
			DistrictService districtService = (DistrictService)KotrContext.Instance.Services
				.GetService(KotrContext.ServiceType.DISTRICT_SERVICE);

			Dictionary<string, List<string>> districtRepairs = new Dictionary<string, List<string>>();
			
			foreach (String districtId in _districtIdList)
			{
				List<string> damagedUpgrades = districtService.GetDamagedUpgrades(districtId);
				if (damagedUpgrades.Count > 0)
				{
					districtRepairs.Add(districtId, damagedUpgrades);
				}
			}

			if (districtRepairs.Count > 0)
			{
				KotrContext.Instance.CoroutineStarter.StartCoroutine(TmpBatchRepairBuildings(districtRepairs));
			}
		}
		
		/// <summary>
		/// Dispatches one RepairDistrictEvent per damaged upgrade and waits one second after each,
		/// walking the districts in dictionary enumeration order. With two districts holding 2 and
		/// 1 upgrades, three events go out over about three seconds.
		/// </summary>
		private IEnumerator TmpBatchRepairBuildings(Dictionary<string, List<string>> districtRepairs)
		{
			int i = 0;
			foreach(KeyValuePair<string, List<string>> district in districtRepairs)
			{
				while (i < district.Value.Count)
				{
					KotrContext.Instance.EventBus.Dispatch(new RepairDistrictEvent(district.Key, district.Value[i]));
					i++;
					yield return new WaitForSeconds(1.0f);
				}
				// Reset so that the next district's list is walked from its first entry.
				i = 0;
			}
		}
		
		/// <summary>
		/// Queues a wall repair for each listed district whose wall the district service reports as
		/// offline.
		/// </summary>
		public void RepairAllWalls()
		{
			DistrictService districtService = (DistrictService)KotrContext.Instance.Services
				.GetService(KotrContext.ServiceType.DISTRICT_SERVICE);
			
			List<string> wallRepairs = new List<string>();
			
			foreach (String districtId in _districtIdList)
			{
				if (!districtService.IsWallOnline(districtId))
				{
					wallRepairs.Add(districtId);
				}
			}

			if (wallRepairs.Count > 0)
			{
				KotrContext.Instance.CoroutineStarter.StartCoroutine(TmpBatchRepairWalls(wallRepairs));
			}
		}
		
		/// <summary>
		/// Same pacing as the building batch: one RepairWallEvent per district id, then a
		/// one-second wait.
		/// </summary>
		private IEnumerator TmpBatchRepairWalls(List<string> wallIdList)
		{
			int i = 0;
			while (i < wallIdList.Count)
			{
				KotrContext.Instance.EventBus.Dispatch(new RepairWallEvent(wallIdList[i]));
				i++;
				yield return new WaitForSeconds(1.0f);
			}
		}
		
		/// <summary>
		/// Scans every spec for the key equal to objectiveId. Dev selects the Dev platform spec and
		/// any other environment selects Live; Android then returns the Android id and any other
		/// platform returns the iOS one. The result is null when the specs are missing, no key
		/// matches, or the matching spec lacks an achievement or platform entry.
		/// </summary>
		public String GetAchievementId(AchievementEnvironment environment, AchievementPlatform platform, string objectiveId)
		{
			if (ObjectiveSpecs != null)
			{
				foreach (KeyValuePair<string, ObjectiveSpec> spec in ObjectiveSpecs)
				{
					ObjectiveSpec objectiveSpec = spec.Value;
					
					if (spec.Key.Equals(objectiveId) && objectiveSpec.AchievementSpec != null)
					{
						AchievementPlatformSpec achievementPlatform;

						if (environment == AchievementEnvironment.Dev)
						{
							achievementPlatform = objectiveSpec.AchievementSpec.Dev;
						}
						else
						{
							achievementPlatform = objectiveSpec.AchievementSpec.Live;
						}
						
						if (achievementPlatform != null)
						{
							if (platform == AchievementPlatform.Android)
							{
								return achievementPlatform.Android;
							}
							return achievementPlatform.Ios;
						}
					}
				}
			}
			
			return null;
		}
	}
}
