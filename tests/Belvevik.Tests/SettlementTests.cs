using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.View.Shared.UI.Queues;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests
{
	/// <summary>
	/// Area B (settlement) of the game client: its screens made on GameObjects through the engine
	/// stand-in, clicked through their NGUI listeners, against the server stand-in signed in through
	/// the shared NetworkFixture.
	/// </summary>
	[Collection("Engine")]
	public class SettlementTests : IClassFixture<NetworkFixture>, IDisposable
	{
		readonly NetworkFixture _net;
		readonly HashSet<UnityEngine.Object> _before = new HashSet<UnityEngine.Object>(UnityEngine.Resources.FindObjectsOfTypeAll(typeof(GameObject)));

		/// <summary>The static model and client config as shipped: the farm's first building is FARM_1 (id 7).</summary>
		public SettlementTests(NetworkFixture net)
		{
			_net = net;
			EngineLoop.ResourceLoader = Prefab;
			_net.Sync();
			var config = (TextAsset)ClientSingleton.Instance.AssetBundleManager.ResourcesLoad("client-config");
			ClientSingleton.Instance.UiModel.UpdateConfig(ClientConfig.FromJson(new global::JsonNode(config.text)));
		}

		/// <summary>Drops the objects the test made (the singleton the client made stays).</summary>
		public void Dispose()
		{
			foreach (GameObject go in UnityEngine.Resources.FindObjectsOfTypeAll(typeof(GameObject)))
			{
				if (!_before.Contains(go) && go.transform.parent == null && go.GetComponent<ClientSingleton>() == null && !Prefabs.ContainsValue(go))
				{
					UnityEngine.Object.DestroyImmediate(go);
				}
			}
		}

		JsonObject Player { get { return _net.Servers.State.PlayerById(_net.UserId); } }

		static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

		/// <summary>Prefabs whose component has another name.</summary>
		static readonly Dictionary<string, Type> Renamed = new Dictionary<string, Type>
		{
			{ "PremiumbuttonWidget", typeof(PremiumButton) }, { "LevelUpMessage", typeof(LevelUp) }, { "TradeBackResourcesRow", typeof(TradeResourcesRow) }, { "DividerWidget", typeof(Divider) },
		};

		/// <summary>A prefab named after a screen class: a GameObject carrying that component. A queue row keeps its
		/// collect button one level down, where the queue window looks for the row; a cost widget holds a grid;
		/// a screen the UI state manager opens has its controller.</summary>
		static UnityEngine.Object Prefab(string name, Type type)
		{
			GameObject made;
			if (Prefabs.TryGetValue(name, out made) && made != null)
			{
				return made;
			}
			Type component;
			if (!Renamed.TryGetValue(name, out component))
			{
				component = typeof(SettlementManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == name);
			}
			if (component == null || !typeof(Component).IsAssignableFrom(component))
			{
				return null;
			}
			GameObject prefab = new GameObject(name);
			if (component == typeof(ProducerDistrictMenu))
			{
				prefab.AddComponent<TweenGroup>();
				prefab.AddComponent<TweenAlpha>();
			}
			prefab.AddComponent(component);
			if (typeof(Belvevik.StateManager.API.IUIManaged).IsAssignableFrom(component))
			{
				prefab.AddComponent<Belvevik.StateManager.Client.UIController>();
			}
			if (component == typeof(PremiumButton))
			{
				prefab.AddComponent<BaseTutorialStateHandler>();
			}
			foreach (UIImageButton button in prefab.GetComponentsInChildren<UIImageButton>(true))
			{
				button.gameObject.AddComponent<BoxCollider>();
			}
			if (name == "ResourcesWidget")
			{
				new GameObject("grid").AddComponent<UIGrid>().transform.parent = prefab.transform;
			}
			Transform collect = prefab.transform.Find("_collectButton");
			if (collect != null)
			{
				collect.parent = new GameObject("collect").transform;
				collect.parent.parent = prefab.transform;
			}
			return Prefabs[name] = prefab;
		}

		/// <summary>A screen made the way a scene holds it: its serialized fields set before it wakes.</summary>
		static T Make<T>(string name, params (string field, object value)[] fields) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			T screen = go.AddComponent<T>();
			foreach (var f in fields)
			{
				Field(typeof(T), f.field).SetValue(screen, f.value);
			}
			go.SetActive(true);
			return screen;
		}

		/// <summary>A scene's holder that makes the named prefab as its child.</summary>
		static PrefabInstantiator Holder(string prefab)
		{
			return Make<PrefabInstantiator>(prefab + "Holder", ("_prefabToInstantiate", Prefab(prefab, null)));
		}

		/// <summary>A scene's image button: its listener, its image and the collider a touch hits.</summary>
		static UIEventListener Button()
		{
			GameObject go = new GameObject("button");
			go.AddComponent<BoxCollider>();
			go.AddComponent<UIImageButton>();
			return go.AddComponent<UIEventListener>();
		}

		static RadioButton Radio()
		{
			GameObject go = new GameObject("radio");
			go.AddComponent<BoxCollider>();
			return go.AddComponent<RadioButton>();
		}

		static FieldInfo Field(Type type, string name)
		{
			for (; type != null; type = type.BaseType)
			{
				FieldInfo f = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) return f;
			}
			return null;
		}

		static T Get<T>(object screen, string field)
		{
			return (T)Field(screen.GetType(), field).GetValue(screen);
		}

		static void Click(Component button)
		{
			UICamera.Notify(button.gameObject, "OnClick", null);
		}

		/// <summary>Runs frames until the server's reply to what was just clicked has come back.</summary>
		void Reply(string type)
		{
			_net.Await<Belvevik.RoboPuppy.Event>(type, () => { });
		}

		/// <summary>The settlement scene's objects its root looks up by name and tag, and the given districts.</summary>
		static SettlementManager OpenSettlement(params (string id, Type kind)[] districts)
		{
			Tagged("BackgroundTouch").AddComponent<SettlementTouchCapture>();
			new GameObject("CameraSettlement").AddComponent<Camera>();
			new GameObject("ChatScreen").AddComponent<ObjectivesAndChat>();
			Tagged("UIBackground").AddComponent<UIBackgroundImageController>();
			Tagged("WorldCommanderRow").AddComponent<HudCommandersBar>();
			Tagged("ErrorReporter").AddComponent<ErrorReporter>();
			new GameObject("OverlayIcons");
			SettlementManager settlement = new GameObject("settlement").AddComponent<SettlementManager>();
			foreach (var d in districts)
			{
				DistrictMediatedUi district = (DistrictMediatedUi)new GameObject(d.id).AddComponent(d.kind);
				district._DistrictId = d.id;
				district.transform.parent = settlement._districtsHolder.transform;
				settlement._districts.Add(district);
			}
			EngineLoop.RunFrames(2);
			return settlement;
		}

		static GameObject Tagged(string tag)
		{
			return new GameObject(tag) { tag = tag };
		}

		/// <summary>The settlement shows the synced buildings (a built farm's art) and resources.</summary>
		[Fact]
		public void SettlementShowsSyncedBuildingsAndResources()
		{
			Player["districts"]["FOOD_PRODUCTION"]["completed_upgrades"] = new JsonArray("FARM_1");
			Player["resources"]["silver"] = 750;
			_net.Sync();
			SettlementManager settlement = OpenSettlement();
			ResourcesNGUI resources = new GameObject("resources").AddComponent<ResourcesNGUI>();
			EngineLoop.RunSeconds(3);
			Assert.NotNull(settlement.transform.Find("Visuals Holder/FARM_1/FARM_1"));
			Assert.Equal("750", resources.transform.Find("_silverResource").GetComponent<ResourceUI>()._label.text);
		}
	
		/// <summary>
		/// The settlement shows the keep, civic and timber districts with their menus; the timber menu shows
		/// the district's stock, and its collect button harvests it (the spinner runs until the gain comes back, which
		/// shows until its tweens have played).
		/// </summary>
		[Fact]
		public void DistrictsAreShownAndAProducerIsHarvestedFromItsMenu()
		{
			Localization.instance.Load("SettlementTest", System.Text.Encoding.UTF8.GetBytes("production_cap = {0}/{1}\n"));
			Localization.instance.SetCurrentLanguage("SettlementTest", false);
			Player["districts"]["TIMBER_PRODUCTION"]["item_count"] = 120.0;
			_net.Sync();
			SettlementManager settlement = OpenSettlement(("KEEP", typeof(KeepDistrictMediatedUi)), ("CIVIC", typeof(CivicDistrictMediatedUi)), ("TIMBER_PRODUCTION", typeof(ProducerDistrictMediatedUi)));
			Assert.NotNull(settlement.GetDistrictUi("KEEP").GetComponentInChildren<KeepDistrictMenu>());
			Assert.NotNull(settlement.GetDistrictUi("CIVIC").GetComponentInChildren<CivicDistrictMenu>());
			ProducerDistrictMenu timber = settlement.GetDistrictUi("TIMBER_PRODUCTION").GetComponentInChildren<ProducerDistrictMenu>();
			Assert.Equal("120/1,000", timber._producedTotal.text);

			Click(timber._collectButton);
			Assert.True(timber._spinnerWheel.activeSelf);
			Reply("HARVEST_RESPONSE");
			Assert.Equal("0/1,000", timber._producedTotal.text);
			Assert.False(timber._spinnerWheel.activeSelf);
			Assert.EndsWith(" +120", timber._resourceLabel.text);
			EngineLoop.RunFrame();
			Assert.Equal("", timber._resourceLabel.text);
		}

		/// <summary>The queue window of a player with gold to spend and nothing queued; gold is spent unasked.</summary>
		QueueWindow OpenQueue()
		{
			Player["resources"]["premium_currency"] = 100;
			Player["kingdom"]["race_spec"] = "TRINITY";
			Player["kingdom"]["num_builders"] = 1;
			Player["pending_tasks"] = new JsonObject();
			_net.Sync();
			PlayerPrefs.SetInt(string.Format(SettingsPanel.GOLD_CONFIRM_PLAYER_PREF_KEY, _net.UserId), 0);
			return Make<QueueWindow>("QueueWindow", ("_divs", new[] { new GameObject(), new GameObject(), new GameObject() }));
		}

		/// <summary>
		/// The building screen's build button queues the farm; the queue window shows it in progress,
		/// its speed-up finishes it, and a build whose time has run out is collected.
		/// </summary>
		[Fact]
		public void BuildIsQueuedSpedUpAndCollected()
		{
			QueueWindow queue = OpenQueue();
			BuildSlotRow row = Get<List<BuildSlotRow>>(queue, "_rows")[0];

			BuildingScreen screen = Make<BuildingScreen>("BuildingScreen", ("_resourcesHolder", Holder("ResourcesWidget")), ("_viewQueuesHolder", Holder("ViewQueuesButton")),
				("_infoButtonHolder", new GameObject("info").AddComponent<UIEventListener>().gameObject), ("_buildButton", Button()));
			screen.transform.parent = new GameObject("PopupWindow").transform;
			screen.SetData(null, "FARM_1", "FOOD_PRODUCTION", null);
			Click(Get<UIEventListener>(screen, "_buildButton"));
			Reply("s_upg");
			EngineLoop.RunSeconds(1);
			Assert.Equal("TRINITY_FOOD_PRODUCTION_FARM_1", Get<UILabel>(row, "_labelOne").text);
			Assert.True(Get<PremiumButton>(row, "_speedUpButton").gameObject.activeSelf);

			Click(Get<PremiumButton>(row, "_speedUpButton").transform.Find("_eventListener"));
			Reply("c_upg");
			EngineLoop.RunSeconds(1);
			Assert.Equal("queue_build_idle_one_label", Get<UILabel>(row, "_labelOne").text);

			Click(Get<UIEventListener>(screen, "_buildButton"));
			Reply("s_upg");
			Player["pending_tasks"].AsObject().Single().Value["duration"] = 0;
			_net.Sync();
			EngineLoop.RunSeconds(1);
			Assert.Equal("queue_build_collect_label", Get<UILabel>(row, "_labelTwo").text);
			Click(Get<UINetworkImageButton>(row, "_collectButton"));
			Reply("c_upg");
			EngineLoop.RunSeconds(1);
			Assert.Equal("queue_build_idle_one_label", Get<UILabel>(row, "_labelOne").text);
		}

		/// <summary>The queue window's add button buys a second builder slot, whose row then shows.</summary>
		[Fact]
		public void QueueSlotIsUnlocked()
		{
			QueueWindow queue = OpenQueue();
			Assert.False(Get<List<BuildSlotRow>>(queue, "_rows")[1].gameObject.activeSelf);
			PremiumButton add = Get<PremiumButton>(Get<List<BuildSlotAdd>>(queue, "_addButtons")[0], "_premiumButton");
			Click(add.transform.Find("_eventListener"));
			Reply("unl_q_slot_r");
			Assert.True(Get<List<BuildSlotRow>>(queue, "_rows")[1].gameObject.activeSelf);
		}
	
		/// <summary>
		/// The settlement pullout harvests the producers (the farm's stock goes to 0) and repairs a damaged
		/// farm building (its fire goes out).
		/// </summary>
		[Fact]
		public void PulloutHarvestsAndRepairs()
		{
			Localization.instance.Load("SettlementTest", System.Text.Encoding.UTF8.GetBytes("production_cap = {0}/{1}\n"));
			Localization.instance.SetCurrentLanguage("SettlementTest", false);
			Player["districts"]["FOOD_PRODUCTION"]["item_count"] = 120.0;
			Player["districts"]["FOOD_PRODUCTION"]["completed_upgrades"] = new JsonArray("FARM_1");
			Player["districts"]["FOOD_PRODUCTION"]["damaged_upgrades"] = new JsonArray("FARM_1");
			_net.Sync();
			SettlementPulloutPanel pullout = Make<SettlementPulloutPanel>("SettlementPulloutPanel",
				("_buildingMarketButton", Button().GetComponent<UIImageButton>()), ("_wallsMarketButton", Button().GetComponent<UIImageButton>()));
			pullout.InitUI();
			Assert.Equal("120/1000", Get<UILabel>(pullout, "_foodFillLabel").text);
			Assert.True(Get<GameObject>(pullout, "_foodBuildingsFire").activeSelf);

			Click(Get<UIImageButton>(pullout, "_collectAllButton"));
			Reply("HARVEST_RESPONSE");
			Assert.Equal("0/1000", Get<UILabel>(pullout, "_foodFillLabel").text);

			Click(Get<UIImageButton>(pullout, "_repairBuildingsButton"));
			Reply("REPAIR_DISTRICT_RESPONSE");
			EngineLoop.RunSeconds(2);
			Assert.False(Get<GameObject>(pullout, "_foodBuildingsFire").activeSelf);
		}
	
		/// <summary>The quests screen shows the finished objective's reward; its collect button claims it.</summary>
		[Fact]
		public void QuestRewardIsClaimed()
		{
			const string amounts = "{\"silver_amount\":50,\"xp_amount\":0,\"food_amount\":0,\"wood_amount\":0,\"stone_amount\":0,\"ore_amount\":0,\"premium_amount\":0}";
			Player["kingdom"]["current_objectives"] = System.Text.Json.Nodes.JsonNode.Parse("{\"objectives\":{\"o1\":{\"objective_id\":\"o1\",\"reward_id\":\"r1\",\"qid\":3,\"character\":\"wizard\",\"reward\":" + amounts + "}}}");
			Player["kingdom"]["unclaimed_rewards"] = System.Text.Json.Nodes.JsonNode.Parse("{\"r1\":{\"uuid\":\"r1\",\"choices\":{\"c1\":" + amounts + "}}}");
			_net.Sync();
			UIEventListener collect = Button();
			QuestsScreen quests = Make<QuestsScreen>("QuestsScreen", ("_collectButton", collect.gameObject.AddComponent<UINetworkImageButton>()), ("_closeButton", Button().gameObject));
			EngineLoop.RunFrames(1);
			Assert.Equal("50", quests._rewardSilver.text);

			Click(collect);
			Reply("CLAIM_REWARD_RESPONSE");
			Assert.Equal("obj_none_title", quests._currentQuestTitle.text);
			Assert.False(collect.gameObject.activeSelf);
		}
	
		/// <summary>
		/// The market shows what a trade quantity of each resource brings in silver; a row's buy button trades
		/// food for silver, and on the fill tab a gold offer buys resources.
		/// </summary>
		[Fact]
		public void MarketShowsPricesAndTrades()
		{
			Player["resources"]["premium_currency"] = 100;
			Player["resources"]["food"] = 500;
			_net.Sync();
			PlayerPrefs.SetInt(string.Format(SettingsPanel.GOLD_CONFIRM_PLAYER_PREF_KEY, _net.UserId), 0);
			MarketTradeScreen market = Make<MarketTradeScreen>("MarketTradeScreen",
				("_screenSelectionButtons", new List<RadioButton> { Radio(), Radio() }),
				("_resourceTypeButtons", Enumerable.Range(0, 5).Select(i => Radio()).ToList()),
				("_resourceTabBGs", Enumerable.Range(0, 5).Select(i => new GameObject("tab")).ToList()),
				("_minusButton", Button().GetComponent<UIImageButton>()), ("_plusButton", Button().GetComponent<UIImageButton>()));
			market.InitUI(0);
			TradeResourcesRow food = Get<Dictionary<ResourceTypes, TradeResourcesRow>>(market, "_tradeResourcesRows")[ResourceTypes.FOOD];
			Assert.Equal("100", Get<UILabel>(food, "_qtySilverLabel").text);

			UINetworkImageButton buy = Get<UINetworkImageButton>(food, "_buyButton");
			Click(Get<UIEventListener>(food, "_buyButtonListener"));
			Assert.Equal(UINetworkImageButton.State.kDisabled, Get<UINetworkImageButton.State>(buy, "_state"));
			Reply("BUY_SILVER_RESPONSE");
			Assert.Equal(UINetworkImageButton.State.kNormal, Get<UINetworkImageButton.State>(buy, "_state"));

			market.InitUI(1);
			FillResourcesRow offer = Get<FillResourcesRow[]>(market, "_fillResourcesRows")[0];
			Assert.Equal("500", Get<UILabel>(offer, "_qtyLabel").text);
			PremiumButton gold = Get<PremiumButton>(offer, "_buyButton");
			Click(gold.transform.Find("_eventListener"));
			Assert.True(Get<UIPanel>(gold, "_spinnerPanel").gameObject.activeSelf);
			Reply("BUY_RES_R");
			Assert.False(Get<UIPanel>(gold, "_spinnerPanel").gameObject.activeSelf);

			// Selling silver has no button: the screen's mediator sends it for the trade quantity.
			var sold = _net.Await<ResponseEvent>("SELL_SILVER_RESPONSE", () => Get<Belvevik.Kotr.View.Hud.Mediators.MarketTradeScreenMediator>(market, "_mediator").SellSilver(ResourceTypes.TIMBER, market.TradeQty));
			Assert.False(sold.Error);
		}

		/// <summary>The fill tab has four rows: of five stone offers that get dearer down the list, the four dearest show.</summary>
		[Fact]
		public void MarketFillTabShowsAtMostFourOffers()
		{
			Player["resources"]["gold_purchase"]["stone"] = new JsonArray(Enumerable.Range(1, 5).Select(i => new JsonObject { ["pct"] = 0.1 * i, ["resources_to_fill"] = 100 * i, ["gold_cost"] = 5 * i }).ToArray());
			_net.Sync();
			MarketTradeScreen market = Make<MarketTradeScreen>("MarketTradeScreen",
				("_screenSelectionButtons", new List<RadioButton> { Radio(), Radio() }),
				("_resourceTypeButtons", Enumerable.Range(0, 5).Select(i => Radio()).ToList()),
				("_resourceTabBGs", Enumerable.Range(0, 5).Select(i => new GameObject("tab")).ToList()),
				("_minusButton", Button().GetComponent<UIImageButton>()), ("_plusButton", Button().GetComponent<UIImageButton>()));
			market.InitUI(1);
			Get<List<RadioButton>>(market, "_resourceTypeButtons")[2].isChecked = true;

			Assert.Equal(new[] { "500", "400", "300", "200" }, Get<FillResourcesRow[]>(market, "_fillResourcesRows").Select(r => Get<UILabel>(r, "_qtyLabel").text));
		}

		/// <summary>
		/// A level-up the server reports is shown once the player, past the tutorial, first zooms the
		/// settlement: the popup shows the new level and the reward; collecting the silver claims it and closes it.
		/// </summary>
		[Fact]
		public void LevelUpPopupClaimsTheReward()
		{
			Player["kingdom"]["tutorial_stage"] = int.MaxValue;
			Player["kingdom"]["unclaimed_rewards"] = System.Text.Json.Nodes.JsonNode.Parse("{\"lv2\":{\"uuid\":\"lv2\",\"choices\":{" +
				"\"premium\":{\"premium_amount\":5,\"silver_amount\":0,\"xp_amount\":0,\"food_amount\":0,\"wood_amount\":0,\"stone_amount\":0,\"ore_amount\":0}," +
				"\"silver\":{\"premium_amount\":0,\"silver_amount\":300,\"xp_amount\":0,\"food_amount\":0,\"wood_amount\":0,\"stone_amount\":0,\"ore_amount\":0}}}}");
			Player["notifications"] = System.Text.Json.Nodes.JsonNode.Parse("[{\"id\":\"level_up\",\"uuid\":\"n1\",\"message\":\"\",\"timestamp\":\"" + Servers.State.Now +
				"\",\"attributes\":{\"reward_id\":\"lv2\",\"level\":\"2\"}}]");
			_net.Sync();
			// The tutorial manager reads the player's stage once per session, from the services of the
			// context it was made with (another test's session and context may have come before).
			ClientSingleton.Instance.TutorialManager.SetupServices();
			ClientSingleton.Instance.TutorialManager.TutorialState = -1;
			OpenSettlement();
			EngineLoop.RunFrames(2);
			EngineLoop.Scroll(0.1f);
			EngineLoop.RunSeconds(1);
			LevelUp popup = ClientSingleton.Instance.UIStateManager.GetFromStack("LevelUpMessage").GetComponent<LevelUp>();
			Assert.Equal("2", popup._levelDisplay.text);
			Assert.Equal("300", popup._igcAmmount.text);

			Click(popup._collectIGC);
			Reply("CLAIM_REWARD_RESPONSE");
			EngineLoop.RunSeconds(1);
			Assert.Null(ClientSingleton.Instance.UIStateManager.GetFromStack("LevelUpMessage"));
		}

		/// <summary>Puts the last touch where the overlay reads it as the given point of its own space.</summary>
		static void Touch(WorkerSettlementManager overlay, Vector3 at, bool pressed)
		{
			UICamera.lastTouchPosition = new Vector2(at.x, at.y) / Belvevik.Shared.Utility.Utilities.GetInputScale() + new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
			UICamera.Notify(overlay.gameObject, "OnPress", pressed);
		}

		/// <summary>
		/// The workers overlay, shown through the state manager, takes an idle worker dragged onto the
		/// farm's row; once the drags stop it saves the farm's new count on the server.
		/// </summary>
		[Fact]
		public void WorkerIsAssignedByDragging()
		{
			Player["resources"]["_population"] = 10;
			foreach (var d in Player["districts"].AsObject()) d.Value["num_workers"] = d.Key == "FOOD_PRODUCTION" ? 2 : 0;
			_net.Sync();
			SettlementManager settlement = OpenSettlement();
			GameObject slots = new GameObject("slots");
			slots.AddComponent<UIGrid>();
			WorkerSlots farm = Make<WorkerSlots>("farm", ("_slotHolder", slots), ("_districtID", "FOOD_PRODUCTION"));
			slots.transform.parent = farm.transform;
			slots.transform.position = new Vector3(100, 0, 0);
			GameObject idle = new GameObject("idle");
			idle.transform.position = new Vector3(-100, 0, 0);
			WorkerSettlementManager overlay = Make<WorkerSettlementManager>("WorkerSettlementOverlay", ("_settlementManager", settlement),
				("_districts", new List<WorkerSlots> { farm }), ("_districtSlotHolders", new List<GameObject> { slots }), ("_idlePool", idle),
				("_panZoom", UnityEngine.Object.FindObjectOfType<SettlementTouchCapture>()), ("_workerSlotPrefab", Prefab("WorkerTeamSlot", null)));
			overlay.gameObject.AddComponent<UIPanel>();
			overlay.gameObject.AddComponent<BoxCollider>();
			overlay.gameObject.AddComponent<TweenGroup>();
			overlay.transform.parent = settlement.transform;
			var states = ClientSingleton.Instance.UIStateManager;
			states.ShowUI(states.InstantiateUI("DummyWorkerOverlay"));
			EngineLoop.RunSeconds(3);
			Assert.Equal("8", overlay._idleWorkerLabel.text);

			Touch(overlay, idle.transform.position, true);
			Touch(overlay, slots.transform.position, false);
			Assert.Equal("7", overlay._idleWorkerLabel.text);
			Assert.Equal(WorkerTeamSlot.SlotState.HasWorker, farm.GetSlots()[2].GetState());
			Reply("MODIFY_WORKERS_RESPONSE");
			Assert.Equal(3, (int)Player["districts"]["FOOD_PRODUCTION"]["num_workers"]);
		}
	
		/// <summary>A speed-up the server refuses (its task is gone) is shown to the player as an error alert.</summary>
		[Fact]
		public void ServerErrorIsShownToThePlayer()
		{
			QueueWindow queue = OpenQueue();
			Player["pending_tasks"]["3:99"] = System.Text.Json.Nodes.JsonNode.Parse("{\"task_id\":99,\"item_id\":7,\"item_count\":1,\"district_name\":\"FOOD_PRODUCTION\",\"duration\":60,\"start_time\":\"" + Servers.State.Now + "\"}");
			_net.Sync();
			OpenSettlement();
			EngineLoop.RunSeconds(1);
			Player["pending_tasks"] = new JsonObject();
			// An "Alert" another test left in the UI cache is not the game's alert.
			foreach (var cache in UnityEngine.Resources.FindObjectsOfTypeAll(typeof(Belvevik.StateManager.Manager.UICache)))
			{
				((Belvevik.StateManager.Manager.UICache)cache).CacheDict.Remove("Alert");
			}
			BuildSlotRow row = Get<List<BuildSlotRow>>(queue, "_rows")[0];
			Click(Get<PremiumButton>(row, "_speedUpButton").transform.Find("_eventListener"));
			Reply("ERROR_RESPONSE");
			Assert.Equal("error_message_general", ClientSingleton.Instance.UIStateManager.GetFromStack("Alert").GetComponent<Alert>().BodyText);
		}

		/// <summary>Trading more food than the kingdom holds for silver fails before any request goes out.</summary>
		[Fact]
		public void SilverTradeNeedsTheResources()
		{
			Player["resources"]["food"] = 50;
			_net.Sync();
			var market = (Belvevik.Kotr.Api.MarketplaceService)_net.Context.Services.GetService(Belvevik.Kotr.Context.KotrContext.ServiceType.MARKETPLACE_SERVICE);
			bool sent = false;
			_net.Context.MapHandler("BUY_SILVER", e => sent = true);
			Assert.Throws<InsufficientResourcesException>(() => market.BuySilver(ResourceTypes.FOOD, 100));
			Assert.False(sent);
		}
	}
}
