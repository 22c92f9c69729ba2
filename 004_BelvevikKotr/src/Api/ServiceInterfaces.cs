/*
 * Declares the service contracts over the Kotr model and the small query objects those services
 * return. Every interface named as a service extends IModelService, so each receives the KotrModel
 * through Update or UpdateService. Reads go through Get, Is and Can methods that return model
 * objects or plain values, and actions are void methods. Results carried by the ApiTypes
 * delegates, such as reports, rankings and receipts, are reached by registering a delegate and
 * later removing it with the matching call. Several tile, PvE and scouting services also expose a
 * settable EventBus.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Api
{
	public interface IModelService
	{
		/// <summary>
		/// Both members take the whole KotrModel, and every service interface inherits them, so
		/// code holding services only as IModelService can still pass each one the model.
		/// </summary>
		void Update(Belvevik.Kotr.Model.KotrModel model);
		void UpdateService(Belvevik.Kotr.Model.KotrModel model);
	}

	public interface IAccountsService : IModelService
	{
		void TrackSession();
		void ResetAccountDetails();
		void ClearHandlers();
		/// <summary>
		/// Returns the same UserAccount type that AccountsResponseHandler delivers alongside its
		/// hasErrors flag.
		/// </summary>
		Belvevik.Kotr.Model.Platform.UserAccount GetUserAccount();
		void ChangeName(string newName);
		/// <summary>
		/// OverrideUrl and ClearHandlers also appear with the same signatures on the leaderboard
		/// and payment gateway services.
		/// </summary>
		void OverrideUrl(string url);
	}

	public interface IBattle
	{
		/// <summary>
		/// Time remaining and time till attack are longs, while travel progress and the AP
		/// percentage are floats; the interface does not fix the units or scale of any of them.
		/// </summary>
		string Id();
		string GetAttackerName();
		string GetAttackerUserId();
		float PercrentageTravelComplete();
		string BattleType();
		bool IsTravelling();
		bool IsDetected();
		long GetTravelTimeRemaining();
		float GetTravelProgress();
		Belvevik.Kotr.Utility.CustomDateTime GetEngagementTime();
		long GetTimeTillAttack();
		Belvevik.Kotr.Model.WorldMap.TravelPath GetPathToDefender();
		int GetTotalAp();
		int GetCurrentAp();
		float GetAttackerApPercentage();
		int GetAttackerCommanderId();
		int GetAttackerCommanderLevel();
	}

	public interface IBattleResult
	{
		bool IsPve();
		Belvevik.Kotr.Model.Battles.Spoils GetBattleSpoils();
		List<string> GetTargets();
	}

	public interface IBattleService : IModelService
	{
		Belvevik.Kotr.Model.BattleReport GetBattleReport(string id);
		List<Belvevik.Kotr.Model.BattleReport> GetBattleReports();
		/// <summary>
		/// Takes a start index and an end index, unlike the leaderboard and tournament calls, which
		/// take a start and a count.
		/// </summary>
		void LoadBattleReports(int startIndex, int endIndex);
		/// <summary>
		/// waitForSync defaults to false, so callers that omit it get the non-waiting form of the
		/// call.
		/// </summary>
		List<IBattle> GetAllIncomingAttacks(bool waitForSync = false);
		IBattle GetBattleById(string id);
		List<IBattle> GetDetectedIncomingAttacks();
		List<IBattle> GetUnDetectedIncomingAttacks();
		List<IBattle> GetAllAttacks();
		/// <summary>
		/// OnNewBattleReportAdded receives one BattleReport per call; pass the same delegate to
		/// UnsuscribeNewBattleReport to remove it.
		/// </summary>
		void SuscribeNewBattleReport(OnNewBattleReportAdded callback);
		void UnsuscribeNewBattleReport(OnNewBattleReportAdded callback);
		bool CanAttack(int targetLevel);
	}

	public interface IBuffService : IModelService
	{
		/// <summary>
		/// Has the same params string[] shape as Piggy.LoadRow, which expects seven preformatted
		/// values in the order CATEGORY, TYPE, OP, VALUE, PLAYER_ONLY, BUFF_ID, CAP.
		/// </summary>
		void LoadRow(params string[] values);
		/// <summary>
		/// The nullable filters match the string filters of Piggy.GetBuffs. There, an omitted
		/// filter leaves its column unconstrained, and buffIds keeps only the listed ids, with null
		/// meaning all.
		/// </summary>
		List<Belvevik.Kotr.Model.Buffs.Buff> GetBuffs(Belvevik.Kotr.Model.Buffs.BuffCategories? category = null, Belvevik.Kotr.Model.Buffs.BuffTypes? type = null, bool? playerOnly = null, List<int> buffIds = null);
		/// <summary>
		/// Unlike GetBuffs, the category is required here, and the combined result is a single
		/// float.
		/// </summary>
		float CalcBuff(Belvevik.Kotr.Model.Buffs.BuffCategories category, Belvevik.Kotr.Model.Buffs.BuffTypes? type = null, bool? playerOnly = null, List<int> buffIds = null);
		/// <summary>
		/// Returns one double per BuffCategories value for the given ids.
		/// </summary>
		Dictionary<Belvevik.Kotr.Model.Buffs.BuffCategories, double> GetBuffTotals(List<int> ids);
	}

	public interface ICommanderService : IModelService
	{
		/// <summary>
		/// Returns nothing; the CommanderMapData is handed back through the supplied
		/// CallbackContainer.
		/// </summary>
		void GetCommanderInfo(string userId, int commanderId, Belvevik.Kotr.Utility.CallbackContainer<CommanderMapData> callbacks);
		List<Belvevik.Kotr.Model.CommanderLevel> GetCommanderLevels();
		Belvevik.Kotr.Model.CommanderData GetCommander(int id);
		List<Belvevik.Kotr.Model.CommanderRosterSlot> GetCommanderRoster();
		Belvevik.Kotr.Model.CommanderRosterSlot GetCommanderRosterSlot(int commanderId);
		/// <summary>
		/// platform defaults to Platform.ALL, so the plain call covers commanders of every
		/// platform.
		/// </summary>
		List<Belvevik.Kotr.Model.CommanderData> GetAllCommanders(Belvevik.Kotr.Model.CommanderSpec.Platform platform = Belvevik.Kotr.Model.CommanderSpec.Platform.ALL);
		/// <summary>
		/// The four roster id queries share the appendState flag, and each returns ids as strings
		/// rather than ints.
		/// </summary>
		List<string> GetRosteredTravellingCommandersIds(bool appendState);
		List<string> GetRosteredGatheringCommandersIds(bool appendState);
		List<string> GetRosteredAttackingCommandersIds(bool appendState);
		List<string> GetRosteredReturningCommandersIds(bool appendState);
		List<Belvevik.Kotr.Model.CommanderData> GetRosteredCommandersByState(Belvevik.Kotr.Model.CommanderState state);
		bool CommanderIsRostered(int commanderId);
		void UnlockCommander(int commanderId);
		void DeactivateCommander(int commanderId);
		/// <summary>
		/// Takes both the commander id and the roster index to place it at.
		/// </summary>
		void ActivateCommander(int id, int rosterIdx);
		void HealCommander(int commanderId);
		/// <summary>
		/// currency defaults to default(SPEEDUP_CURRENCY), the enum's zero value, so omitting it
		/// selects whichever member equals 0.
		/// </summary>
		void SpeedupHealCommander(int commanderId, int cost, Belvevik.Kotr.Context.Events.SPEEDUP_CURRENCY currency = default(Belvevik.Kotr.Context.Events.SPEEDUP_CURRENCY));
		void RecallCommander(int commanderId);
		void BuyCommanderXp(int commanderId);
		/// <summary>
		/// Takes the same List&lt;IUnitSlot&gt; shape that UpdateArmySlots and
		/// IMilitaryService.GetStrongVsStats accept, so one slot list can be passed to all three.
		/// </summary>
		int CalcArmyPointsUsed(List<IUnitSlot> slots);
		void UpdateArmySlots(int commanderId, List<IUnitSlot> slots);
		Belvevik.Kotr.Model.CommanderHealingCost GetHealingCost(int commanderId);
		long GetCommanderHealTime(int commanderId);
		int GetCommanderSpeedupTravelTimeCost(int commanderId);
		/// <summary>
		/// OnCommanderUpdate passes the updated CommanderData to each registered listener.
		/// </summary>
		void RegisterCommanderListener(OnCommanderUpdate listener);
		void UnRegisterCommanderListener(OnCommanderUpdate listener);
		Belvevik.Kotr.Model.CommanderLevel GetRequiredLevelToCommandTroop(int unitId);
		void SetCommanderAsHealed(int commanderId);
		bool IsRosterEmpty();
	}

	public interface IConquerableTilesService : IModelService
	{
		List<Belvevik.Kotr.Model.ShrineTiles.ConquerableTile> GetAllConquerableTiles();
		/// <summary>
		/// Has the same shape as IResourceTilesService.SendCommander and
		/// IPveService.InitiateAttack: a map point, a commander id and the TravelPath to follow.
		/// </summary>
		void SendCommander(Belvevik.Kotr.Model.WorldMap.MapPoint pos, int commanderId, Belvevik.Kotr.Model.WorldMap.TravelPath path);
		void RecallCommander(int commanderId);
		/// <summary>
		/// IsShrineTileAtPos gives a bool test for the same x and y that GetShrineTileByPos looks
		/// up.
		/// </summary>
		bool IsShrineTileAtPos(int x, int y);
		Belvevik.Kotr.Model.ShrineTiles.ConquerableTile GetShrineTileByPos(int x, int y);
		bool CanAttack(Belvevik.Kotr.Model.Info.ShrineInfo shrineInfo);
		Belvevik.Kotr.Model.ShrineTiles.ShrineTileData GetShrineData(Belvevik.Kotr.Model.Info.ShrineInfo shrineInfo);
		/// <summary>
		/// EventBus has a public setter, so the bus can be assigned from outside the service.
		/// </summary>
		Belvevik.RoboPuppy.EventBus EventBus { get; set; }
	}

	public interface ICostQuery
	{
		/// <summary>
		/// Each resource cost is a plain int, and IUpgradeQuery inherits all five.
		/// </summary>
		int SilverCost { get; }
		int TimberCost { get; }
		int OreCost { get; }
		int StoneCost { get; }
		int FoodCost { get; }
	}

	public interface IDefenseService : IModelService
	{
		Dictionary<string, Belvevik.Kotr.Model.CommanderData> GetDefendingCommanders();
		/// <summary>
		/// Stats are keyed by string, the same kind of id that AssignCommander and
		/// GetDefendingDistrictId use for districts.
		/// </summary>
		Dictionary<string, DistrictDefenseStats> GetDistrictsDefenceStats();
		/// <summary>
		/// DefensesUpdated carries no data, so a registered callback must read the new state back
		/// through the getters here.
		/// </summary>
		void AddDefensesUpdateCallback(DefensesUpdated callback);
		void RemoveDefensesUpdateCallback(DefensesUpdated callback);
		void RemoveCommander(int commanderId);
		void AssignCommander(int commanderId, string district);
		string GetDefendingDistrictId(int commanderId);
	}

	/// <summary>
	/// Nearly every query takes a districtId string. GetDistrictIdFromUpgradeId, GetRootLevelId and
	/// the wall and watchtower checks take only an upgrade id.
	/// </summary>
	public interface IDistrictService : IModelService
	{
		void UpgradeDistrict(string districtId, string upgradeId);
		int GetWorkerCount(string districtId);
		string GetUpgradeName(string districtId, int id);
		double GetItemsPerHour();
		Dictionary<string, int> GetWorkerCounts();
		Dictionary<string, int> GetWorkerCaps();
		bool IsUpgrading(string districtId);
		List<string> GetUnlockedUpgrades(string districtId);
		List<string> GetLockedUpgrades(string districtId);
		List<string> GetBuiltUpgrades(string districtId, bool includeBase = true);
		List<string> GetDamagedUpgrades(string districtId);
		/// <summary>
		/// Upgrade trees come back as nested lists of UpgradeQuery, while GetTree returns a single
		/// TreeNode.
		/// </summary>
		List<List<Belvevik.Kotr.Model.UpgradeQuery>> GetUpgradeTree(string districtId);
		bool IsProducer(string districtId);
		Belvevik.Kotr.Model.PendingTask GetActiveUpgrade(string districtId, string upgradeId);
		bool HasUpgrade(string districtId, string upgradeId);
		bool UpgradePrereqsMet(string districtId, string upgradeId);
		string GetUpgradePrereq(string districtId, string upgradeId);
		float GetUpgradeValueMax(string districtId, string modifierId);
		Dictionary<string, float> GetUpgradeMods(string districtId, string upgradeId);
		string GetDistrictIdFromUpgradeId(string upgradeId);
		List<string> GetUpgradeAbilities(string districtId, string upgradeId);
		List<string> GetActiveUpgradeIds(string districtId);
		List<Belvevik.Kotr.Model.PendingTask> GetActiveUpgrades(string distrcitId);
		IUpgradeQuery GetUpgrade(string districtId, string upgradeId);
		int GetUpgradeCount(string districtId);
		/// <summary>
		/// The level methods work on an upgrade id within a district. They give the level count,
		/// the current level, and the IUpgradeQuery of the latest upgradable level.
		/// </summary>
		bool IsUpgradeLevel(string districtId, string upgradeId);
		int GetLevelCount(string districtId, string upgradeId);
		int GetCurrentLevel(string districtId, string upgradeId);
		IUpgradeQuery GetLatestUpgradableLevel(string districtId, string upgradeId);
		string GetRootLevelId(string upgradeId);
		List<List<Belvevik.Kotr.Model.UpgradeQuery>> GetDisplayTree(string districtId);
		Belvevik.Kotr.Model.TreeNode GetTree(string districtId);
		bool IsWallOnline(string districtId);
		int GetCivicWorkerEfficiency();
		bool IsWallUpgrade(string upgradeId);
		bool IsWatchtowerUpgrade(string upgradeId);
	}

	public interface IInfo
	{
		/// <summary>
		/// Lets a holder of any info object ask whether it is still fresh without knowing its
		/// concrete type.
		/// </summary>
		bool IsFresh();
	}

	public interface IInfoAggregatorService : IModelService
	{
		/// <summary>
		/// forceRefresh defaults to false, and both lookups reply through their callbacks instead
		/// of returning a value.
		/// </summary>
		void GetAggregateShrineInfo(string shrineId, ShrineAggregateCallback callback, bool forceRefresh = false);
		void GetAggregatePlayerInfo(string userId, PlayerAggregateCallback callback, bool forceRefresh = false);
	}

	public interface IInfoService<I> : IModelService
	{
		void Request(string user_id, InfoRecievedCallback<I> callback, bool forceFresh = false);
	}

	public interface ILeaderboardsService : IModelService
	{
		/// <summary>
		/// The parameterless overload leaves limitToPlayerLevel and filterType unspecified by the
		/// caller.
		/// </summary>
		void GetUserRankings();
		void GetUserRankings(bool limitToPlayerLevel, LeaderboardFilterType filterType);
		void GetAllianceRankings(List<string> userIds);
		/// <summary>
		/// typeList lets one request name several LeaderboardType values, and start and count pick
		/// the range of entries asked for.
		/// </summary>
		void GetLeaderboard(List<LeaderboardType> typeList, LeaderboardRequestType requestType, LeaderboardFilterType filterType, bool limitToPlayerLevel, int start, int count);
		/// <summary>
		/// Identical to the previous overload except for the added realmId string.
		/// </summary>
		void GetLeaderboard(List<LeaderboardType> typeList, LeaderboardRequestType requestType, string realmId, LeaderboardFilterType filterType, bool limitToPlayerLevel, int start, int count);
		void GetTournaments();
		void GetTournaments(bool includePast);
		void GetTournamentResults(string id, int round, int start, int count);
		void GetTournamentUserRankings(List<string> users, string tournamentId, int round);
		void GetOurTournamentUserRanking(string tournamentId, int round);
		/// <summary>
		/// Each result kind has its own handler type with a matching Add and Remove pair.
		/// </summary>
		void AddUserRankingsReponseHandler(UserRankingsResponseHandler callback);
		void RemoveUserRankingsReponseHandler(UserRankingsResponseHandler callback);
		void AddLeaderboardsReponseHandler(LeaderboardsResponseHandler callback);
		void RemoveLeaderboardsReponseHandler(LeaderboardsResponseHandler callback);
		void AddTournamentResultsResponseHandler(TournamentResultsResponseHandler callback);
		void RemoveTournamentResultsResponseHandler(TournamentResultsResponseHandler callback);
		void AddTournamentResponseHandler(TournamentsResponseHandler callback);
		void RemoveTournamentResponseHandler(TournamentsResponseHandler callback);
		void AddTournamentUserRankingsResponseHandler(TournamentUserRankingsResponseHandler callback);
		void RemoveTournamentUserRankingsResponseHandler(TournamentUserRankingsResponseHandler callback);
		void ClearHandlers();
		void OverrideUrl(string url);
	}

	public interface IMarketplaceService : IModelService
	{
		int GetSilverValue(int resourceAmount);
		void BuySilver(Belvevik.Kotr.Model.ResourceTypes resourceType, int amount);
		int[] GetTradeQuantities();
		/// <summary>
		/// Takes a level rather than an amount, unlike BuySilver.
		/// </summary>
		void BuyResources(Belvevik.Kotr.Model.ResourceTypes resource, int lvl);
		List<Belvevik.Kotr.Model.ResourcePurchaseItem> GetResourcePricePlan(Belvevik.Kotr.Model.ResourceTypes type);
	}

	public interface IMilitaryService : IModelService
	{
		Belvevik.Kotr.Model.UnitSpec GetUnitSpec(int unitId);
		List<Belvevik.Kotr.Model.UnitInfo> GetTroopPool(bool unlockedOnly);
		void RecruitUnits(int unitId, int count);
		int GetNumAvailableUnits(int unitId);
		long GetTotalTroopsRecruiting();
		/// <summary>
		/// Returns long?, so null is a result distinct from a zero time, and callers must handle
		/// both.
		/// </summary>
		long? GetTotalRecruitmentTimeRemaining();
		List<Belvevik.Kotr.Model.PendingTask> CurrentRecruitmentTasks();
		List<Belvevik.Kotr.Model.Equipment> GetEquipmentForTroop(int unitId, Belvevik.Kotr.Model.EquipmentType equipmentType);
		int[] GetUnlockedEquipmentIds();
		Belvevik.Kotr.Model.Equipment GetEquipmentFromId(int equipmentId);
		List<int> GetBaseEquipmentForUnit(int unitId);
		int GetEquipmentLevelFromId(int equipmentId);
		List<int> GetBestEquipmentForUnit(int unitId);
		void ResearchEquipment(int equipmentId);
		void SpeedupResearch(int equipmentId);
		int GetResearchSpeedupCost(int equipmentId);
		List<Belvevik.Kotr.Model.PendingTask> GetPendingResearch();
		bool IsEquipmentResearching(int equipmentId);
		int GetTotalPooledTroops();
		Dictionary<string, Belvevik.Kotr.Model.WallState> GetWalls();
		/// <summary>
		/// Wall stats are keyed by string, as GetWalls keys WallState. GetWallsStatsForTroopCount
		/// gives the same WallsStatValues type from a troop count instead.
		/// </summary>
		Dictionary<string, WallsStatValues> GetWallsStats();
		WallsStatValues GetWallsStatsForTroopCount(int troopCount);
		void DisbandTroops(int unitId, int count);
		Belvevik.Kotr.Model.UnitStats GetUnitStatsWithEquipment(int unitId, List<int> assignedEquipment);
		Belvevik.Kotr.Model.StrongVsStats GetStrongVsStats(List<IUnitSlot> slots);
		/// <summary>
		/// Takes the previous StrongVsStats alongside the slots, so deltas can be computed against
		/// that earlier result.
		/// </summary>
		Belvevik.Kotr.Model.StrongVsStats GetStrongVsStatsAndDeltas(List<IUnitSlot> slots, Belvevik.Kotr.Model.StrongVsStats oldStats);
	}

	public interface IPaymentGatewayService : IModelService
	{
		void RegisterStoreItemsUpdateCallback(OnStoreItemsChanged callback);
		void UnregisterStoreItemsUpdateCallback(OnStoreItemsChanged callback);
		void RegisterReceiptSentCallback(OnReceiptSent callback);
		void UnRegisterReceiptSentCallback(OnReceiptSent callback);
		void RegisterTotalSpendCallback(OnTotalSpendReceived callback);
		void UnRegisterTotalSpendCallback(OnTotalSpendReceived callback);
		/// <summary>
		/// Store items are requested per store id and currency code. GetCurrentStoreItems and
		/// OnStoreItemsChanged both use the PremiumItems type.
		/// </summary>
		void RequestStoreItems(string storeId, string currencyCode);
		/// <summary>
		/// All nine parameters are strings, so the compiler cannot catch arguments passed in the
		/// wrong order.
		/// </summary>
		void SendPurchaseReceipt(string storeId, string receipt, string mobileId, string privetorUserDeviceId, string accountId, string logData, string storeLanguage, string storeLocale, string storeCurrency);
		void GetTotalSpend(string masterAccountId, string masterSessionId);
		void ClearHandlers();
		Belvevik.Kotr.Model.Platform.PremiumItems GetCurrentStoreItems();
		void OverrideUrl(string url);
	}

	public interface IProducer
	{
		/// <summary>
		/// itemsPerHour is a float, while IDistrictService.GetItemsPerHour returns a double, so
		/// passing that result here needs an explicit cast.
		/// </summary>
		void Update(Belvevik.Kotr.Model.ContinuousProducer producer, float itemsPerHour);
		double GetTotalProduced();
		double GetProductionProgress();
		int GetTotalCap();
		int GetItemProductionRate();
		/// <summary>
		/// Takes a worker count, unlike GetItemProductionRate, which takes no arguments.
		/// </summary>
		int CalculateProductionRate(int workerCount);
		double GetProducedItems();
	}

	public interface IProducerService : IModelService
	{
		/// <summary>
		/// Producers are looked up by string id, and GetWorkerEfficiencies returns ints keyed by
		/// string.
		/// </summary>
		IProducer GetProducer(string producerId);
		Dictionary<string, int> GetWorkerEfficiencies();
	}

	public interface IPveService : IModelService
	{
		List<Belvevik.Kotr.Model.Pve.Target> GetCurrentTargets();
		void InitiateAttack(Belvevik.Kotr.Model.WorldMap.MapPoint pos, int commanderId, Belvevik.Kotr.Model.WorldMap.TravelPath path);
		bool IsPveAtPos(int x, int y);
		/// <summary>
		/// Targets can be found by map position or by string id.
		/// </summary>
		Belvevik.Kotr.Model.Pve.Target GetTargetByPos(int x, int y);
		Belvevik.Kotr.Model.Pve.Target GetTargetById(string id);
		/// <summary>
		/// The camp breakdown is chosen by the level passed alone.
		/// </summary>
		Belvevik.Kotr.Model.Scouting.ArmyBreakdown GetPveCampBreakdown(int level);
		Belvevik.RoboPuppy.EventBus EventBus { get; set; }
	}

	public interface IResourceTilesService : IModelService
	{
		List<Belvevik.Kotr.Model.ResourceTiles.ResourceTile> GetAllResourceTiles();
		void SendCommander(Belvevik.Kotr.Model.WorldMap.MapPoint pos, int commanderId, Belvevik.Kotr.Model.WorldMap.TravelPath path);
		void RecallCommander(int commanderId);
		bool IsResourceTileAtPos(int x, int y);
		Belvevik.Kotr.Model.ResourceTiles.ResourceTile GetResourceTileByPos(int x, int y);
		/// <summary>
		/// Looks up a tile by a user id and a commander id rather than by position.
		/// </summary>
		Belvevik.Kotr.Model.ResourceTiles.ResourceTile GetTileForCommander(string userId, int commanderId);
		bool IsResourceTile(string id);
		Belvevik.RoboPuppy.EventBus EventBus { get; set; }
	}

	public interface IScoutingService : IModelService
	{
		/// <summary>
		/// SendScout takes a user id, while GetScoutCost takes a KingdomInfo, so the cost is worked
		/// out from kingdom data rather than from the id.
		/// </summary>
		void SendScout(string targetUserId);
		int GetScoutCost(Belvevik.Kotr.Model.KingdomInfo.KingdomInfo target);
		void LoadScoutReports();
		List<Belvevik.Kotr.Model.Scouting.ScoutReportData> GetScoutReports();
		float GetScoutDetectionChance();
		/// <summary>
		/// OnScoutReportReceived passes one ScoutReportData per call.
		/// </summary>
		void RegisterScoutReportListener(OnScoutReportReceived callback);
		void UnRegisterScoutReportListener(OnScoutReportReceived callback);
		Belvevik.RoboPuppy.EventBus EventBus { get; set; }
	}

	public interface ISettlementService : IModelService
	{
		void EnableNotifications();
		List<string> GetDistrictList();
		bool IsProtected();
		Belvevik.Kotr.Model.Resources GetCurrentResources();
		string GetRaceId();
		string GetKingdomName();
		long GetShieldTimeRemaining();
		string GetUserId();
		/// <summary>
		/// Takes an action's ResourceBundle cost and returns a ResourceQuery for it.
		/// </summary>
		Belvevik.Kotr.Model.ResourceQuery QueryResources(Belvevik.Kotr.Model.ResourceBundle actionCost);
		Belvevik.Kotr.Model.QueueData GetQueueData();
		/// <summary>
		/// Queue actions name a QueueData.QueueType, and collecting or speeding up also takes a
		/// task id within that queue.
		/// </summary>
		void CollectTaskItem(Belvevik.Kotr.Model.QueueData.QueueType queue, int id);
		void UnlockQueueSlot(Belvevik.Kotr.Model.QueueData.QueueType type);
		void SpeedupQueueItem(Belvevik.Kotr.Model.QueueData.QueueType type, int taskId);
		int GetTotalXP();
		int GetLevel();
		int GetLevelXPStart();
		int GetLevelXPEnd();
		int GetTutorialStage();
		Dictionary<string, Belvevik.Kotr.Model.UnclaimedReward> GetUnclaimedRewards();
		Belvevik.Kotr.Model.Objective GetCurrentObjective();
		int GetWatchTowerLevel();
		int GetNextWatchTowerLevel();
		WatchTowerDesc GetWatchTowerDesc(int watchTowerLevel);
		string GetWatchTowerDistrictId();
		string GetNextWatchTowerUpgradeId();
		long ShieldTimeLeft();
		Belvevik.Kotr.Utility.CustomDateTime GetShieldExpiryLocal();
		int GetBuildingRating();
		bool Shielded();
		bool IsSigilConfigured();
		string GetOurSigilConfig();
		void SkipTutorial();
		/// <summary>
		/// info is passed by ref, so the caller must assign the variable first, and the method may
		/// fill it in or replace it.
		/// </summary>
		void GetOurKingdomInfo(ref Belvevik.Kotr.Model.KingdomInfo.KingdomInfo info);
		string GetOurAllianceId();
		void RepairAllBuildings();
		void RepairAllWalls();
		/// <summary>
		/// Selects an achievement id for an objective by environment and platform, using the two
		/// enums from ApiTypes.
		/// </summary>
		string GetAchievementId(AchievementEnvironment environment, AchievementPlatform platform, string objectiveId);
	}

	public interface IUnitSlot
	{
		int UnitId { get; }
		int Count { get; }
		/// <summary>
		/// Injured and InjuredPercentage are separate floats, and every member except SetHealed is
		/// read-only.
		/// </summary>
		float Injured { get; }
		int UnlockedAtCommanderLevel { get; }
		float InjuredPercentage { get; }
		bool IsOutOfAction { get; }
		List<int> Equipment { get; }
		bool Modified { get; }
		Belvevik.Kotr.Model.UnitSlotState State { get; }
		void SetHealed();
	}

	public interface IUpgradeQuery : ICostQuery
	{
		string Id { get; }
		Dictionary<string, float> Mods { get; }
		/// <summary>
		/// Adds an id, a string-to-float modifier map and a long build time to the five costs of
		/// ICostQuery.
		/// </summary>
		long BuildTime { get; }
	}

	public interface IWorkerService : IModelService
	{
		void RecruitWorkers(int amount);
		int GetTotalNumWorkers();
		int GetPopulationCap();
		int WorkerCost(int amount);
		/// <summary>
		/// Takes a Resources value, the type that ISettlementService.GetCurrentResources returns.
		/// </summary>
		int MaxRecruitable(Belvevik.Kotr.Model.Resources resources);
		int GetMaxUnemployed();
		/// <summary>
		/// Nullable like the other recruitment time methods, so null must be handled separately
		/// from zero.
		/// </summary>
		long? TotalRecruitmentTime(int workersToRecruit);
		List<Belvevik.Kotr.Model.PendingTask> CurrentRecruitmentTasks();
		long? GetTotalRecruitmentTimeLeft();
	}

	public interface IWorldMapService : IModelService
	{
		/// <summary>
		/// The static grid and the current grid are separate Grid results. RequestStaticGrid takes
		/// a region, while RequestOurStaticGrid takes none.
		/// </summary>
		Belvevik.Kotr.Model.WorldMap.Grid GetStaticGrid();
		Belvevik.Kotr.Model.WorldMap.Grid GetGrid();
		bool IsOurKingdom(int x, int y);
		bool IsEnemyKingdom(int x, int y);
		bool IsPortal(int x, int y);
		bool IsTileInRange(int x, int y);
		Belvevik.Kotr.Model.WorldMap.KingdomTile GetKingdom(int x, int y);
		Belvevik.Kotr.Model.ResourceTiles.ResourceTile GetResourceTile(int x, int y);
		Belvevik.Kotr.Model.WorldMap.PortalTile GetPortalTile(int x, int y);
		Belvevik.Kotr.Model.WorldMap.MapPoint GetOurKingdomLocation();
		/// <summary>
		/// HasKingdomLocation gives a bool test, while GetOurKingdomLocation returns a MapPoint
		/// that carries no such flag.
		/// </summary>
		bool HasKingdomLocation();
		List<string> GetPublicPathIds();
		List<Belvevik.Kotr.Model.WorldMap.PublicPath> GetPublicPaths();
		void RequestStaticGrid(Belvevik.Kotr.Model.WorldMap.MapPoint region);
		void RequestOurStaticGrid();
		Belvevik.Kotr.Model.WorldMap.MapPoint GetOurRegion();
		int GetOurRegionId();
		int GetRegionId(Belvevik.Kotr.Model.WorldMap.MapPoint regionPosition);
		/// <summary>
		/// The region helpers convert a location to its region MapPoint and a region position to an
		/// int id, and GetRegionSize gives the region size as an int.
		/// </summary>
		Belvevik.Kotr.Model.WorldMap.MapPoint GetRegionForLocation(Belvevik.Kotr.Model.WorldMap.MapPoint location);
		int GetRegionSize();
		Belvevik.Kotr.Service.MapController GetMapController();
		List<Belvevik.Kotr.Model.WorldMap.MapPoint> GetOpenRegions();
		int GetRealmDistance(Belvevik.Kotr.Model.WorldMap.MapPoint mapPointA, Belvevik.Kotr.Model.WorldMap.MapPoint mapPointB);
	}
}
