/*
 * Drives the client's network jobs end to end against the fixture's signed-in context and servers.
 * Each test sends a request event, or calls a service method, through NetworkFixture.Await, which
 * runs the engine loop until the named response event arrives; the test then checks that event,
 * the model, or the server's stored state. Tests change server-side state directly through
 * Servers.State.PlayerById and pull it into the model with Sync. The class fixture is shared by
 * every test in the class, so state carries over between them, and most assertions compare against
 * values read just before a request rather than fixed totals. The failure tests build commands on
 * their own BaseNetContext aimed at an address with no server behind it, so the shared context
 * keeps its working endpoints.
 */
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Events.Battle;
using Belvevik.Kotr.Context.Events.Info;
using Belvevik.Kotr.Context.Events.WorldMap;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Pve.Events;
using Belvevik.Kotr.ResourceTiles.Events;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.ShrineTiles.Events;
using Xunit;
using EventTypes = Belvevik.Kotr.Context.Platform.Events.EventTypes;

namespace Belvevik.Tests
{
	/// <summary>
	/// The network jobs of 004 end to end: each dispatches the client's request event on the signed-in
	/// context and reads the response event built from what the server stand-in answered.
	/// </summary>
	[Collection("Engine")]
	public class NetworkTests : IClassFixture<NetworkFixture>
	{
		/// <summary>
		/// One NetworkFixture per test class, which xUnit hands to each test instance; every test
		/// here uses the same session, model and server state.
		/// </summary>
		readonly NetworkFixture _net;
		KotrContext Ctx { get { return _net.Context; } }

		public NetworkTests(NetworkFixture net) { _net = net; }

		/// <summary>
		/// Builds a two-point path that starts at (5,5) and ends at the target. For example,
		/// PathTo(20,20) gives [(5,5),(20,20)].
		/// </summary>
		static TravelPath PathTo(int x, int y) { return new TravelPath(new List<MapPoint> { new MapPoint(5, 5), new MapPoint(x, y) }); }

		[Fact]
		public void SignInOpensAGameSessionAndAccountCallsUseIt()
		{
			Assert.StartsWith("m", _net.Account.MasterId);
			Assert.Equal("Northwind", _net.Account.UserName);
			// Requests carry the game session stored on the account after sign-in, so every later
			// job in this class runs under that session.
			Assert.Equal(_net.Account.GameSessionId, Ctx.RequestMaker.GameSessionId);
			Assert.NotEmpty(Ctx.RequestMaker.GameSessionId);

			// ChangeName is a service call rather than an event, so it goes through the Action
			// overload of Await.
			var renamed = _net.Await<ChangeNameResponse>(EventTypes.CHANGE_NAME_RESPONSE, () => _net.Accounts.ChangeName("Eastmarch"));
			Assert.False(renamed.Error);
			Assert.Equal("Eastmarch", renamed.UserName);
			// Reads the name from the server's stored player as well, so the rename is known to
			// have been persisted and not only echoed back.
			Assert.Equal("Eastmarch", (string)_net.Servers.State.PlayerById(_net.UserId)["kingdom"]["name"]);
		}

		[Fact]
		public void StaticSyncAndPlayerSyncFillTheModel()
		{
			// The keys are sorted before comparing, so the order the server lists the specs in
			// does not matter.
			Assert.Equal(new[] { "CIVIC", "FOOD_PRODUCTION", "KEEP", "ORE_PRODUCTION", "STONE_PRODUCTION", "TIMBER_PRODUCTION", "WATCHTOWER" }, Ctx.Model.StaticModel.DistrictSpecs.Keys.OrderBy(k => k));
			Assert.Equal(_net.UserId, Ctx.Model.Kingdom.UserId);
			Assert.IsType<ContinuousProducer>(Ctx.Model.Districts.getDistrict("FOOD_PRODUCTION"));

			// Edits the server's state directly. Sync then waits until the model's Kingdom has
			// been replaced, so the Resources read afterwards reflect the value 321.
			_net.Servers.State.PlayerById(_net.UserId)["resources"]["food"] = 321;
			_net.Sync();
			Assert.Equal(321, Ctx.Model.Resources.Food);
		}

		/// <summary>Each reply carries what it changed: the harvest credited, the wall back online, a build's and a
		/// recruit's time and costs from the static model, the finished upgrade and troops, the queue slot's gold.</summary>
		[Fact]
		public void SettlementJobs()
		{
			// res is read again when the assertion runs. The comparison therefore holds only if
			// the reply installs a new Resources object and leaves res with the old values.
			Resources res = Ctx.Model.Resources;
			var harvest = _net.Await<HarvestResponseEvent>("HARVEST_RESPONSE", new HarvestEvent(new Dictionary<string, int> { { "FOOD_PRODUCTION", 1 } }));
			Assert.Equal(120, harvest.HarvestResult["FOOD_PRODUCTION"].Amount);
			Assert.Equal(res.Food + 120, Ctx.Model.Resources.Food);

			var workers = _net.Await<ModifyWorkersResponseEvent>("MODIFY_WORKERS_RESPONSE",
				new ModifyWorkersEvent(new List<KeyValuePair<string, int>> { new KeyValuePair<string, int>("FOOD_PRODUCTION", 5) }));
			// The district went from 2 workers to 5. Both ends of the single change are checked in
			// one tuple.
			Assert.Equal((2, 5), (workers.ModifiedWorkers.Single().from, workers.ModifiedWorkers.Single().to));

			Assert.False(_net.Await<ResponseEvent>("REPAIR_DISTRICT_RESPONSE", new RepairDistrictEvent("KEEP", "wall_1")).Error);
			// A Sync is needed here so the model sees the wall offline before the repair request
			// is sent.
			_net.Servers.State.PlayerById(_net.UserId)["military"]["walls"]["KEEP"]["online"] = false; // as a lost battle leaves it
			_net.Sync();
			Assert.False(_net.Await<ResponseEvent>("REPAIR_WALL_RESPONSE", new RepairWallEvent("KEEP")).Error);
			Assert.True(Ctx.Model.Military.Walls["KEEP"].Online);

			// Resources are re-read because the harvest has already changed them.
			res = Ctx.Model.Resources;
			// Builder task id 7, district FOOD_PRODUCTION, level 1. The reply comes back under the
			// short type "s_upg".
			var started = _net.Await<UpgradeStartedResponse>("s_upg", new AsyncTaskEvent(QueueData.QueueType.BUILDER, 7, "FOOD_PRODUCTION", 1));
			Assert.Equal((7, "FOOD_PRODUCTION"), (started.Id, started.DistrictId));
			PendingTask build = Ctx.Model.PendingTasks.Upgrades.Single();
			// The started upgrade takes 30 and costs 10 timber and 10 stone. These are checked
			// against the values read just before the request.
			Assert.Equal((30, res.Timber - 10, res.Stone - 10), (build.Duration, Ctx.Model.Resources.Timber, Ctx.Model.Resources.Stone));
			// Speeding up the builder task by its TaskId finishes it at once. The collected reply
			// carries the same id 7, and the FARM_1 upgrade shows on the district.
			var done = _net.Await<UpgradeCollectedResponse>("c_upg", new SpeedupTaskEvent(QueueData.QueueType.BUILDER, build.TaskId));
			Assert.Equal(7, done.Id);
			Assert.Contains("FARM_1", Ctx.Model.Districts.getDistrict("FOOD_PRODUCTION").CompletedUpgrades);

			res = Ctx.Model.Resources;
			// Unit 1's pool count is read first, so recruiting can be checked as a difference
			// rather than a total.
			int pool = Ctx.Model.Military.TroopPool.Single(u => u.Id == 1).Count;
			_net.Await<TroopRecruitmentStartedResponse>("s_t_rec", new AsyncTaskEvent(QueueData.QueueType.RECRUITER, 1, "KEEP", 4));
			PendingTask recruit = Ctx.Model.PendingTasks.MilitaryRecruitment.Single();
			// Recruiting 4 units queues a task of duration 40 and costs 4 food and 4 silver.
			Assert.Equal((40, res.Food - 4, res.Silver - 4), (recruit.Duration, Ctx.Model.Resources.Food, Ctx.Model.Resources.Silver));
			// The collect reply is awaited as a plain ResponseEvent and then checked to be
			// TroopsCollectedResponse, so a wrong reply type fails here and not inside Await.
			Assert.IsType<TroopsCollectedResponse>(_net.Await<ResponseEvent>("c_tro", new AwkTaskEvent(QueueData.QueueType.RECRUITER, recruit.TaskId)));
			Assert.Equal(pool + 4, Ctx.Model.Military.TroopPool.Single(u => u.Id == 1).Count);

			int gold = Ctx.Model.Resources.PremiumCurrency;
			// Unlocking a second builder slot raises NumBuilders to 2 and costs 10 premium
			// currency.
			Assert.False(_net.Await<ResponseEvent>("unl_q_slot_r", new UnlockQueueSlotEvent(QueueData.QueueType.BUILDER)).Error);
			Assert.Equal((2, gold - 10), (Ctx.Model.Kingdom.NumBuilders, Ctx.Model.Resources.PremiumCurrency));
		}

		[Fact]
		public void MilitaryJobs()
		{
			// A single slot holding 10 of unit 1, used for both commander 1's squad and the KEEP
			// defenses.
			var layout = new List<IUnitSlot> { new UnitSlot(1, 10, 0) };
			int pool = Ctx.Model.Military.TroopPool.Single(u => u.Id == 1).Count;
			Assert.False(_net.Await<ResponseEvent>("UPDATE_SQUAD_RESPONSE", new UpdateArmyEvent(1, layout)).Error);
			Assert.False(_net.Await<ResponseEvent>("UPDATE_DEF_RESPONSE",
				new UpdateDefensesEvent(new Dictionary<string, List<IUnitSlot>> { { "KEEP", layout } })).Error);
			// Read without a Sync, so the defenses reply alone has already updated the wall in the
			// model.
			Assert.Equal(10, Ctx.Model.Military.Walls["KEEP"].TroopCount);
			Assert.False(_net.Await<ResponseEvent>("DISBAND_MILITARY_UNITS_RESPONSE", new DisbandMilitaryEvent(1, 20)).Error);
			Assert.False(_net.Await<ResponseEvent>("heal_army_response", new HealArmyEvent(1)).Error);
			Assert.False(_net.Await<ResponseEvent>("speedup_healing_response", new SpeedupHealingEvent(1, 5)).Error);

			// Sync pulls the server's state in before the army and pool are read. After it, only
			// the disbanded 20 have come off the pool; the 10 placed in the squad and the 10 on
			// the wall have not.
			_net.Sync();
			Assert.Equal(10, Ctx.Model.Military.Commanders.Single(c => c.Id == 1).Army.TotalTroops);
			Assert.Equal(pool - 20, Ctx.Model.Military.TroopPool.Single(u => u.Id == 1).Count);
		}

		[Fact]
		public void CommanderJobs()
		{
			// Runs commander 2 through unlock, activate, deactivate, rename, buy exp and recall in
			// that order. Each step is checked only for the absence of an error.
			Assert.False(_net.Await<ResponseEvent>("unl_cmd_r", new UnlockCommanderEvent(2)).Error);
			Assert.False(_net.Await<ResponseEvent>("activate_cmd_r", new ActivateCommanderEvent(2, 1)).Error);
			Assert.False(_net.Await<ResponseEvent>("deactivate_cmd_r", new DeactivateCommanderEvent(2)).Error);
			Assert.False(_net.Await<ResponseEvent>("set_army_n_r", new SetArmyNameEvent(2, "Second")).Error);
			Assert.False(_net.Await<ResponseEvent>("buy_xp_r", new BuyCommanderXpEvent(2)).Error);
			Assert.False(_net.Await<ResponseEvent>("rc_cmd_r", new RecallCommanderEvent(2)).Error);
			Assert.False(_net.Await<ResponseEvent>("UPDATE_SQUAD_RESPONSE", new UpdateArmyEvent(2, new List<IUnitSlot> { new UnitSlot(1, 8, 0) })).Error);

			// The bought exp (100) reaches level 2; unit 1 is infantry.
			var info = _net.Await<CommanderInfoResponseEvent>("cmd_info_r", new CommanderInfoEvent(_net.UserId, 2)).CommanderInfo;
			// ArmySize 8 is the squad set for commander 2 just above.
			Assert.Equal((_net.UserId, 2, 8), (info.UserId, info.CommanderId, info.ArmySize));
			Assert.Equal((2, 100, 0), (info.Level, info.Breakdown.Infantry, info.Breakdown.Ranged));
			// The army name set earlier reaches the model only through a Sync.
			_net.Sync();
			Assert.Equal("Second", Ctx.Model.Military.Commanders.Single(c => c.Id == 2).Army.Name);
		}

		[Fact]
		public void WorldMapJobs()
		{
			var chunks = new List<MapPoint> { new MapPoint(0, 0) };
			Assert.False(_net.Await<ResponseEvent>("GET_STATIC_GRID_RESPONSE", new GetStaticGridEvent(chunks)).Error);
			Assert.False(_net.Await<ResponseEvent>("GET_GRID_RESPONSE", new GetGridEvent(chunks)).Error);
			// The kingdom's location indexes the grid loaded from chunk (0,0). The cast to
			// KingdomTile throws if a different tile sits there.
			MapPoint at = Ctx.Model.Kingdom.Location;
			var home = (KingdomTile)Ctx.Model.World.Grid[at.X, at.Y];
			Assert.Equal(_net.UserId, home.UserId);

			// The reply's error flag is not checked; the test only needs the static
			// World.PublicPaths to be set afterwards.
			_net.Await<ResponseEvent>("GET_PUBLIC_PATHS_RESPONSE", new GetPublicPaths());
			Assert.NotNull(World.PublicPaths);
			Assert.False(_net.Await<ResponseEvent>("RELOCATE_KINGDOM_TILE_RESPONSE", new RelocateKingdomTileEvent(new MapPoint(40, 41))).Error);

			KingdomInfo kingdom = null;
			// The callback stores the info, and Wait runs frames until it is non-null. The
			// relocation is confirmed through the kingdom info rather than the reply.
			Info<KingdomInfo>(KotrContext.ServiceType.KINGDOM_INFO_SERVICE).Request(_net.UserId, (id, i) => kingdom = i, true);
			Assert.Equal(new MapPoint(40, 41), _net.Wait(() => kingdom).Position);

			Assert.False(_net.Await<ResponseEvent>("ALLIANCE_MODIFY_RESPONSE", new ModifyAllianceEvent(AllianceRequest.CREATE, allianceName: "North")).Error);
			AllianceInfo alliance = null;
			// The alliance id is read from the model after the create reply, so creating the
			// alliance must have written it into the Kingdom.
			Info<AllianceInfo>(KotrContext.ServiceType.ALLIANCE_INFO_SERVICE).Request(Ctx.Model.Kingdom.Alliance, (id, i) => alliance = i, true);
			Assert.Equal("North", _net.Wait(() => alliance).Name);

			ShrineInfo shrine = null;
			// Shrine and resource tile ids are written as "x:y"; the id "9:9" comes back as
			// location (9,9).
			Info<ShrineInfo>(KotrContext.ServiceType.SHRINE_INFO_SERVICE).Request("9:9", (id, i) => shrine = i, true);
			Assert.Equal(new MapPoint(9, 9), _net.Wait(() => shrine).Location);
			ResourceTileInfo tile = null;
			Info<ResourceTileInfo>(KotrContext.ServiceType.RESOURCE_TILE_INFO_SERVICE).Request("8:8", (id, i) => tile = i, true);
			Assert.Equal(1, _net.Wait(() => tile).Level);
		}

		/// <summary>
		/// Looks a service up by type and casts it. A wrong T throws InvalidCastException.
		/// </summary>
		IInfoService<T> Info<T>(KotrContext.ServiceType type) { return (IInfoService<T>)Ctx.Services.GetService(type); }

		/// <summary>
		/// Always reports itself fresh, so in the test below only a missing reply, not staleness,
		/// can cause a second request.
		/// </summary>
		class PlainInfo : IInfo { public bool IsFresh() { return true; } }

		/// <summary>Records the ids each batch asks for instead of sending them.</summary>
		class InfoProbe : BaseNetCommand
		{
			public readonly List<string> Sent = new List<string>();
			/// <summary>
			/// No net context is needed, because Execute is overridden and never sends anything.
			/// </summary>
			public InfoProbe() : base(null) { }
			/// <summary>
			/// Counts ids, not batches, so "a" and "b" give 2 whether they went out together or
			/// apart.
			/// </summary>
			public override void Execute(Belvevik.RoboPuppy.Event evt) { Sent.AddRange(((GetInfoEvent)evt).Ids); }
			public override string GetPath() { return ""; }
			public override string GetRequestBody(Belvevik.RoboPuppy.Event evt) { return ""; }
			protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Belvevik.RoboPuppy.Event trigger) { return null; }
		}

		/// <summary>An id that a batch's reply left out is asked for again by the next request for it.</summary>
		[Fact]
		public void AnInfoLeftOutOfAReplyIsRequestedAgain()
		{
			var probe = new InfoProbe();
			var infos = new InfoService<PlainInfo>(Ctx, "PLAIN_INFO", "PLAIN_INFO_RESPONSE", probe);
			infos.Request("a", (id, i) => { });
			infos.Request("b", (id, i) => { });
			Assert.True(UnityEngine.EngineLoop.RunUntil(() => probe.Sent.Count == 2, 10f));
			// The reply holds only "a", which leaves "b" unanswered.
			Ctx.Dispatch(new GetInfoResponseEvent<PlainInfo>("PLAIN_INFO_RESPONSE", new Dictionary<string, PlainInfo> { { "a", new PlainInfo() } }));
			infos.Request("b", (id, i) => { });
			// The third id sent is "b" asked again. If the service treated "b" as still pending,
			// the count would stay at 2 and the wait would time out.
			Assert.True(UnityEngine.EngineLoop.RunUntil(() => probe.Sent.Count == 3, 10f));
		}

		[Fact]
		public void BattleJobs()
		{
			// Attacks the rival created during the fixture's sign-in, using commander 1, the KEEP
			// district and a path to (20,20).
			Assert.False(_net.Await<ResponseEvent>("CREATE_BATTLE_RESPONSE",
				new CreateBattleEvent(NetworkFixture.Rival, 1, new List<string> { "KEEP" }, PathTo(20, 20))).Error);
			var pending = _net.Await<GetPendingBattlesResponseEvent>("GET_PENDING_BATTLES_RESPONSE", new GetPendingBattlesEvent("0"));
			Battle battle = pending.PendingBattles.Battles.Single();
			Assert.Equal((_net.UserId, NetworkFixture.Rival), (battle.AttackerUserId, battle.DefenderUserId));

			var reports = _net.Await<GetBattleResultsResponseEvent>("GET_BATTLE_REPORTS_RESPONSE", new GetBattleResultsEvent(0, 10));
			// No battle report exists yet, so the list is empty. Marking an empty list of statuses
			// is still accepted without error.
			Assert.Empty(reports.BattleResults.Results);
			Assert.False(_net.Await<ResponseEvent>("MARK_BATTLE_REPORTS_RESPONSE", new MarkBattleResultsEvent(new List<ResultStatus>())).Error);

			var pve = (PveService)Ctx.Services.GetService(KotrContext.ServiceType.PVE_SERVICE);
			// This attack is started through PveService rather than by dispatching an event.
			Assert.False(_net.Await<ResponseEvent>("INITIATE_ATTACK_RESPONSE", () => pve.InitiateAttack(new MapPoint(20, 20), 1, PathTo(20, 20))).Error);
		}

		[Fact]
		public void ScoutingJobs()
		{
			var scouting = (ScoutingService)Ctx.Services.GetService(KotrContext.ServiceType.SCOUTING_SERVICE);
			var sent = _net.Await<SendScoutResponseEvent>("SEND_SCOUT_RESPONSE", () => scouting.SendScout(NetworkFixture.Rival));
			Assert.Equal(NetworkFixture.Rival, sent.Report.TargetId);
			// The rival's "food" district in the scout report shows 500 food.
			Assert.Equal(500, sent.Report.Districts["food"].Resources.Food);

			var reports = _net.Await<GetScoutReportsResponse>("g_rpts", scouting.LoadScoutReports);
			Assert.Equal(NetworkFixture.Rival, reports.Reports.Single().TargetId);
		}

		[Fact]
		public void ResourceAndShrineTileJobs()
		{
			// Commander 1 takes the resource tile and is then recalled through the service. The
			// recall has to come after the conquer.
			Assert.False(_net.Await<ResponseEvent>("CONQUER_RESOURCE_TILE_RESPONSE", new ConquerResourceTileEvent(1, PathTo(12, 12))).Error);
			var recall = (ResourceTilesService)Ctx.Services.GetService(KotrContext.ServiceType.RESOURCE_TILE_SERVICE);
			Assert.False(_net.Await<ResponseEvent>("RECALL_STATIONED_SQUAD_RESPONSE", () => recall.RecallCommander(1)).Error);

			Assert.False(_net.Await<ResponseEvent>("CONQUER_SHRINE_TILE_RESPONSE", new ConquerTileEvent(1, PathTo(14, 14))).Error);
			ShrineInfo shrine = null;
			((IInfoService<ShrineInfo>)Ctx.Services.GetService(KotrContext.ServiceType.SHRINE_INFO_SERVICE)).Request("14:14", (id, i) => shrine = i, true);
			// The shrine at (14,14) is checked through shrine info, and its owner is the signed-in
			// user.
			Assert.Equal(_net.UserId, _net.Wait(() => shrine).UserId);
		}

		/// <summary>Trades move the amounts at the market's rate (1 silver a unit) and the gold offer's price; a claimed
		/// reward's amounts are credited.</summary>
		[Fact]
		public void MarketAndRewardJobs()
		{
			Assert.False(_net.Await<ResponseEvent>("GET_MARKETPRICES_RESPONSE", new Belvevik.RoboPuppy.Event("GET_MARKET_PRICES")).Error);
			// One snapshot serves all three trades, so each check includes the effect of the
			// trades before it.
			Resources res = Ctx.Model.Resources;
			Assert.False(_net.Await<ResponseEvent>("BUY_SILVER_RESPONSE", new BuySilverEvent(ResourceTypes.TIMBER, 100)).Error);
			// 100 timber buys 100 silver.
			Assert.Equal((res.Timber - 100, res.Silver + 100), (Ctx.Model.Resources.Timber, Ctx.Model.Resources.Silver));
			Assert.False(_net.Await<ResponseEvent>("SELL_SILVER_RESPONSE", new SellSilverEvent("ore", 100)).Error);
			// Selling 100 silver for 100 ore brings silver back to the snapshot's value, because
			// the earlier +100 is spent again.
			Assert.Equal((res.Ore + 100, res.Silver), (Ctx.Model.Resources.Ore, Ctx.Model.Resources.Silver));
			Assert.False(_net.Await<ResponseEvent>("BUY_RES_R", new BuyResourcesEvent(ResourceTypes.FOOD, 1)).Error);
			// One unit of the food offer gives 500 food for 20 premium currency.
			Assert.Equal((res.Food + 500, res.PremiumCurrency - 20), (Ctx.Model.Resources.Food, Ctx.Model.Resources.PremiumCurrency));

			// Places an unclaimed reward with one choice on the server. The Sync afterwards lets
			// the model know about it before it is claimed.
			_net.Servers.State.PlayerById(_net.UserId)["kingdom"]["unclaimed_rewards"] = System.Text.Json.Nodes.JsonNode.Parse("{\"r1\":{\"uuid\":\"r1\",\"choices\":{\"c1\":" +
				"{\"premium_amount\":0,\"silver_amount\":50,\"food_amount\":0,\"wood_amount\":0,\"stone_amount\":0,\"ore_amount\":0,\"xp_amount\":10}}}}");
			_net.Sync();
			(res, int xp) = (Ctx.Model.Resources, Ctx.Model.Kingdom.XP);
			Assert.False(_net.Await<ResponseEvent>("CLAIM_REWARD_RESPONSE", new ClaimRewardEvent("r1", "c1")).Error);
			// Only silver (50) and xp (10) are non-zero in the choice, so only those two are
			// checked.
			Assert.Equal((res.Silver + 50, xp + 10), (Ctx.Model.Resources.Silver, Ctx.Model.Kingdom.XP));
		}

		[Fact]
		public void LeaderboardsAndTournaments()
		{
			var leaderboards = (LeaderboardsService)Ctx.Services.GetService(KotrContext.ServiceType.LEADERBOARDS_SERVICE);
			var board = _net.Await<LeaderboardsResponse>(EventTypes.LEADERBOARD_RESPONSE, () => leaderboards.GetLeaderboard(
				new List<LeaderboardType> { LeaderboardType.KILLS }, LeaderboardRequestType.PLAYER, LeaderboardFilterType.INSTANCE, false, 0, 10));
			// Both sides are sorted, so ranking order does not matter; only the user and the rival
			// appear.
			Assert.Equal(new[] { NetworkFixture.Rival, _net.UserId }.OrderBy(x => x),
				board.Leaderboard.LeaderboardEntries["kills"].Rankings.Select(r => r.Id).OrderBy(x => x));

			var tournaments = _net.Await<GetTournamentsResponseEvent>(EventTypes.GET_TOURNAMENTS_RESPONSE, () => leaderboards.GetTournaments());
			Assert.False(tournaments.Error);
			Assert.Empty(tournaments.Tournaments.TournamentList);
			// Results for a tournament id the server does not know come back flagged as an error.
			Assert.True(_net.Await<ResponseEvent>(EventTypes.GET_TOURNAMENT_RESULTS_RESPONSE, () => leaderboards.GetTournamentResults("t1", 0, 0, 10)).Error);
		}

		[Fact]
		public void PaymentsListItemsRefuseReceiptsAndReportNoSpend()
		{
			var payments = (PaymentGatewayService)Ctx.Services.GetService(KotrContext.ServiceType.PAYMENT_GATEWAY_SERVICE);
			var items = _net.Await<GetStoreItemsResponseEvent>(EventTypes.GET_STORE_ITEMS_RESPONSE, () => payments.RequestStoreItems("web", "EUR"));
			// The single store item echoes the requested store id and currency.
			Assert.Equal(("web", "EUR"), (items.PremiumItems.Items.Single().StoreId, items.PremiumItems.Items.Single().Currency));

			var receipt = _net.Await<SendPuchaseReceiptResponseEvent>(EventTypes.SEND_PURCHASE_RECEIPT_RESPONSE,
				() => payments.SendPurchaseReceipt("web", "receipt", "mobile", "device", _net.UserId, "", "en", "en_GB", "EUR"));
			Assert.False(receipt.IsOk());

			var spend = _net.Await<GetTotalSpendResponseEvent>(EventTypes.GET_TOTAL_SPEND_RESPONSE,
				() => payments.GetTotalSpend(_net.Account.MasterId, _net.Account.MasterSessionId));
			Assert.True(spend.IsOk());
			Assert.Equal(0, spend.Spend);
		}

		[Fact]
		public void NotificationsAreAcknowledged()
		{
			// notes is the live array inside the server's state. Emptiness is checked on this same
			// object after the acknowledgement, so the server must have removed the entry from it.
			var notes = _net.Servers.State.PlayerById(_net.UserId)["notifications"].AsArray();
			notes.Add(new System.Text.Json.Nodes.JsonObject { ["id"] = "n", ["uuid"] = "n1", ["message"] = "", ["timestamp"] = "2020-01-01T00:00:00", ["attributes"] = new System.Text.Json.Nodes.JsonObject() });
			Assert.False(_net.Await<ResponseEvent>("ACKNOWLEDGE_NOTIFICATION_RESPONSE", new AcknowledgeNotificationEvent("n1")).Error);
			Assert.Empty(notes);
		}

		[Fact]
		public void ServerErrorsReachTheResponseEventAndTheErrorEvent()
		{
			GenericErrorResponseEvent error = null;
			Belvevik.RoboPuppy.RoboEventHandler onError = evt => error = (GenericErrorResponseEvent)evt;
			// The ERROR_RESPONSE handler is mapped only around this one request, so no other
			// traffic can overwrite error.
			Ctx.MapHandler("ERROR_RESPONSE", onError);
			var workers = _net.Await<ModifyWorkersResponseEvent>("MODIFY_WORKERS_RESPONSE",
				new ModifyWorkersEvent(new List<KeyValuePair<string, int>> { new KeyValuePair<string, int>("MOAT", 1) }));
			Ctx.UnmapHandler("ERROR_RESPONSE", onError);
			Assert.True(workers.Error);
			Assert.Equal(404, error.Errors.Single().Code);

			// The password is put back right after the failed sign-in, so the shared account keeps
			// its credentials for the other tests.
			_net.Account.Password = "wrong";
			var signIn = _net.Await<CreateMasterSessionExResponseEvent>(EventTypes.CREATE_MOBILE_MASTER_SESSION_RESPONSE, _net.Accounts.CreateMasterSessionEx);
			_net.Account.Password = "secret";
			// A wrong password gives an error with code 11.
			Assert.Equal((true, 11), (signIn.Error, signIn.Code));
		}

		/// <summary>A failed request still gives each job its response event, flagged as an error, and keeps the model
		/// and the public paths loaded before.</summary>
		[Fact]
		public void FailedRequestsGiveErrorEventsAndKeepWhatWasLoaded()
		{
			// Its base URL has no server answering. Commands built on it fail, while Ctx keeps its
			// own endpoints.
			var closed = new BaseNetCommand.BaseNetContext(Ctx.RequestMaker, "http://127.0.0.1:9/", "test");
			KotrModel model = Ctx.Model;
			Assert.True(_net.Await<ResponseEvent>("STATIC_SYNC_RESPONSE", () => new StaticSyncCommand(closed).Execute(new StaticSyncEvent())).Error);
			// A failed static sync leaves the same model object in place.
			Assert.Same(model, Ctx.Model);
			Assert.True(_net.Await<ResponseEvent>("STATIC_BUFF_RESPONSE", () => new StaticBuffSyncCommand(closed).Execute(new StaticBuffSyncEvent())).Error);
			Assert.True(_net.Await<ResponseEvent>("GET_STATIC_GRID_RESPONSE", () => new Belvevik.Kotr.Controller.WorldMap.GetStaticGridCommand(closed)
				.Execute(new GetStaticGridEvent(new List<MapPoint> { new MapPoint(0, 0) }))).Error);
			Assert.True(_net.Await<ResponseEvent>("GET_MARKETPRICES_RESPONSE", () => new GetMarketPricesCommand(closed).Execute(new Belvevik.RoboPuppy.Event("GET_MARKET_PRICES"))).Error);
			Assert.True(_net.Await<ResponseEvent>("unl_cmd_r", () => new UnlockCommanderCommand(closed).Execute(new UnlockCommanderEvent(2))).Error);

			var paths = World.PublicPaths;
			_net.Await<ResponseEvent>("GET_PUBLIC_PATHS_RESPONSE", () => new Belvevik.Kotr.Controller.WorldMap.GetPublicPathsCommand(closed).Execute(new GetPublicPaths()));
			// A failed public-paths request leaves the earlier World.PublicPaths object in place.
			Assert.Same(paths, World.PublicPaths);
		}

		[Fact]
		public void AnUnreachableServerGivesTheErrorBodyAndANetworkError()
		{
			NotificationEvent network = null;
			Belvevik.RoboPuppy.RoboEventHandler onNetwork = evt => network = (NotificationEvent)evt;
			// Besides the error-flagged response, the failed request also raises a NETWORK_ERROR
			// notification. The handler is unmapped again straight after.
			Ctx.MapHandler("NETWORK_ERROR", onNetwork);
			var closed = new HarvestCommand(new BaseNetCommand.BaseNetContext(Ctx.RequestMaker, "http://127.0.0.1:9/", "test"));
			var harvest = _net.Await<HarvestResponseEvent>("HARVEST_RESPONSE", () => closed.Execute(new HarvestEvent(new Dictionary<string, int> { { "FOOD_PRODUCTION", 1 } })));
			Ctx.UnmapHandler("NETWORK_ERROR", onNetwork);
			Assert.True(harvest.Error);
			Assert.NotNull(network);
		}
	}
}
