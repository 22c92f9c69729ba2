using System;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Shared.Mil2;
using UnityEngine;
using Xunit;
using SJ = System.Text.Json.Nodes.JsonNode;

namespace Belvevik.Tests
{
	/// <summary>Area C: the commanders screen (roster and army panels), the equipment tab, the defences screen and the
	/// tech tree against the server stand-in.</summary>
	public partial class MilitaryScreenTests
	{
		static MilitaryScreenTests()
		{
			foreach (var (field, widget) in new (string, Type)[]
			{
				("CommandersScreen._rosterHolder", typeof(CommanderRosterPanel)), ("CommandersScreen._armyHolder", typeof(CommanderArmyPanel)),
				("_commanderVisualsHolder", typeof(CommanderVisuals)), ("_equipmentSelectHolder", typeof(EquipmentSelectPanel)),
				("_commanderSelectHolder", typeof(DigitScrollTabsWidget)), ("_commanderStatusHolder", typeof(CommanderStatus)),
				("_modifySlotHolder", typeof(ModifySlotWidget)), ("_troopGridHolder", typeof(TroopGrid)), ("_armyPointsHolder", typeof(ArmyPoints)),
				("_armyStatsHolder", typeof(StatsInfo)), ("_strongVsHolder", typeof(StrongVsWidget)),
				("_targetInfoHolder", typeof(CommanderTargetInfo)), ("_resourceWidgetHolder", typeof(ResourcesWidget)),
				("_healButtonHolder", typeof(TimeButton)), ("_buyResourcesHolder", typeof(BuyResourcesButton)),
				("_premiumButtonHolder", typeof(PremiumButton)), ("_silverButtonHolder", typeof(SilverSpeedupButton)),
				("_rosterIndicatorHolder", typeof(RosterActiveIndicatorWidget)), ("_equipSelectHolder", typeof(EquipmentSelectWidget)),
				("TroopInfoColumn._statsHolder", typeof(StatsInfo)), ("EquipmentSelectPanel._statsHolder", typeof(StatsInfo)), ("TroopInfoColumn._infoHolder", typeof(NameInfoWidget)),
				("MilitaryScreen._tabHolder", typeof(DigitScrollTabsWidget)), ("_recruitGroup", typeof(RecruitPanel)), ("_equipGroup", typeof(EquipmentResearchPanel)),
				("_troopTabHolder", typeof(DigitScrollTabsWidget)), ("_troopInfoHolder", typeof(TroopInfoColumn)), ("_equipInfoHolder", typeof(EquipmentInfoColumn)),
				("_equipGridHolder", typeof(EquipmentSelectWidget)), ("_buyResourcesButtonHolder", typeof(BuyResourcesButton)),
				("_costWidgetHolder", typeof(ResourcesWidget)), ("_inProgressHolder", typeof(ResearchInProgress)), ("_timeButtonHolder", typeof(TimeButton)),
				("_viewQueueButtonHolder", typeof(ViewQueuesButton)), ("_warningHolder", typeof(EquipmentWarningWidget)),
				("_scrollListHolder", typeof(DigitScrollList)),
			})
				Prefabs.Widgets[field] = widget;
			Prefabs.Dress[typeof(StrongVsWidget)] = c => Fill(c, 4, "_bars", "_deltas");
			Prefabs.Dress[typeof(CommanderNextLevelPopup)] = c => Fill(c, 3, "_unlockLabels", "_commanderSprites", "_troopSprites");
			Prefabs.Dress[typeof(EquipmentSelectPanel)] = c => Prefabs.Get<UIEventListener>(c, "_confirmButton").gameObject.AddComponent<UIImageButton>();
			Prefabs.Dress[typeof(TechTree)] = c =>
			{
				TechTree tree = (TechTree)c;
				TechTreeNode node = tree._nodePrefab.AddComponent<TechTreeNode>();
				node._image.gameObject.AddComponent<UIDragPanelContents>();
				node._image.atlas = tree._buildingAtlas;
				tree._buildingAtlas.spriteList.Add(new UIAtlas.Sprite { name = "building" });
				tree._contents.gameObject.AddComponent<UIPanel>();
				tree._contents.gameObject.AddComponent<UIDraggablePanel>();
				(tree._normalColor, tree._notAvailableColor, tree._buildColor) = (Color.white, Color.grey, Color.green);
			};
			Prefabs.Dress[typeof(DefensesScreen)] = c =>
			{
				Fill(c, 5, "_statusPositions", "_districtSlotSpinnerWheels", "_wallLevelLabels", "_wallDamageIcons", "_wallsStatsHolder", "_wallsDamagedLabel");
				c.gameObject.AddComponent<TweenScale>();
			};
			Prefabs.Dress[typeof(HudCommandersBar)] = c =>
			{
				Prefabs.Set(c, "_statusButtonPrefab", Prefabs.Load("HUDCommanderStatusButton", typeof(GameObject)));
				Prefabs.Set(c, "_commanderActionTabPrefab", null);
			};
			Prefabs.Dress[typeof(ArmyStatus)] = c => Prefabs.Get<UISprite>(c, "_icon").gameObject.AddComponent<SigilSpriteController>();
			Prefabs.Dress[typeof(TroopGrid)] = c => Prefabs.Get<Transform>(c, "_buttonHolder").gameObject.AddComponent<UIGrid>();
			Prefabs.Dress[typeof(CommanderStatsWidget)] = c => { Fill(c, 4, "_labels", "_values"); Prefabs.Get<GameObject>(c, "_background").AddComponent<UISprite>(); };
		}

		/// <summary>Fills the component's lists or arrays with entries (children carrying the element type; labels
		/// get a font), as its prefab holds them.</summary>
		static void Fill(Component c, int count, params string[] fields)
		{
			foreach (string name in fields)
			{
				FieldInfo f = c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
				Array entries = Array.CreateInstance(element, count);
				for (int i = 0; i < count; i++)
				{
					if (element == typeof(Vector3)) continue;
					GameObject go = new GameObject(name + i);
					go.transform.parent = c.transform;
					Component entry = element == typeof(GameObject) ? null : go.AddComponent(element);
					if (entry is UILabel label) label.font = go.AddComponent<UIFont>();
					entries.SetValue(entry != null ? entry : (object)go, i);
				}
				f.SetValue(c, f.FieldType.IsArray ? entries : Activator.CreateInstance(f.FieldType, entries));
			}
		}

		JsonObject Commander(int id) { return Player["military"]["commanders"].AsArray().Single(c => (int)c["id"] == id).AsObject(); }

		/// <summary>Opens the commanders screen through the state manager in the given mode on commander 1.</summary>
		CommandersScreen OpenCommanders(CommandersScreen.ScreenMode mode)
		{
			var states = ClientSingleton.Instance.UIStateManager;
			GameObject go = states.InstantiateUI(CommandersScreen.RES_ID, new CommanderScreenArgs { mode = mode, commanderIdToShow = 1 });
			states.ShowUI(go);
			EngineLoop.RunSeconds(1);
			return go.GetComponent<CommandersScreen>();
		}

		/// <summary>Healing an injured commander from its status block starts the healing; speeding it up in silver
		/// ends it, and the status shows the commander back in the roster.</summary>
		[Fact]
		public void HealAndSpeedUpHealing()
		{
			Commander(1)["is_injured"] = true;
			_net.Sync();
			CommanderStatus status = OpenCommanders(CommandersScreen.ScreenMode.ARMY_MANAGEMENT).GetComponentInChildren<CommanderStatus>();
			Assert.Equal(Belvevik.Kotr.Model.CommanderState.INJURED, status.State);

			Click(status.GetHealButtonListener());
			Reply("heal_army_response");
			EngineLoop.RunSeconds(1);
			Assert.Equal(Belvevik.Kotr.Model.CommanderState.HEALING, status.State);
			Assert.True((bool)Commander(1)["is_healing"]);

			Click(Prefabs.Get<UIEventListener>(status.GetOnSilverPremiumButton(), "_eventListener"));
			Reply("speedup_healing_response");
			EngineLoop.RunSeconds(1);
			Assert.Equal(Belvevik.Kotr.Model.CommanderState.IDLE, status.State);
		}

		/// <summary>Healing the kingdom cannot pay for is not offered: the status shows the buy-resources button.</summary>
		[Fact]
		public void HealingBeyondTheResources_OffersToBuyThem()
		{
			Commander(1)["is_injured"] = true;
			Commander(1)["healing_costs"]["food_cost"] = 1000;
			_net.Sync();
			CommanderStatus status = OpenCommanders(CommandersScreen.ScreenMode.ARMY_MANAGEMENT).GetComponentInChildren<CommanderStatus>();

			Assert.True(Prefabs.Get<BuyResourcesButton>(status, "_buyResourcesButton").gameObject.activeSelf);
		}

		/// <summary>Commander 1 half way through its minute's journey to the tile 5:5, in the given state.</summary>
		void Deploy(Belvevik.Kotr.Model.CommanderState state)
		{
			Commander(1)["state"] = (int)state;
			Commander(1)["deployment_data"] = SJ.Parse("{\"travel_time\":60,\"travel_start\":\"" + global::Servers.State.Time(DateTime.UtcNow.AddSeconds(-30)) + "\",\"travel_path\":{\"points\":[]}," +
				"\"battle_report\":\"\",\"deployment_type\":0,\"recalled\":false,\"target_data\":{\"target_id\":\"5:5\"}}");
			_net.Sync();
		}

		/// <summary>Recalling a commander that holds a tile: the status shows it idle in the roster again.</summary>
		[Fact]
		public void RecallCommander()
		{
			Deploy(Belvevik.Kotr.Model.CommanderState.HOLDING);
			CommanderStatus status = OpenCommanders(CommandersScreen.ScreenMode.ARMY_MANAGEMENT).GetComponentInChildren<CommanderStatus>();
			Assert.Equal(Belvevik.Kotr.Model.CommanderState.HOLDING, status.State);

			Click(status.GetRecallButtonListener());
			Reply("rc_cmd_r");
			EngineLoop.RunSeconds(1);
			Assert.Equal(Belvevik.Kotr.Model.CommanderState.IDLE, status.State);
		}

		/// <summary>A commander attacking a kingdom: its status shows the target info with its progress and the time
		/// left, and its army status names the target. A commander holding a tile shows no assignment but the view
		/// button.</summary>
		[Fact]
		public void AttackingAndHoldingCommanders_ShowTheirTargets()
		{
			_net.Servers.State.Battles.Add(new JsonObject { ["_id"] = "raid", ["attacker_id"] = _net.UserId, ["defender_id"] = NetworkFixture.Rival, ["battle_type"] = 0,
				["created"] = global::Servers.State.Now, ["attacker_travel_duration"] = 60, ["defender_warning_delta"] = 0, ["attacking_commanders"] = new JsonArray(1) });
			_net.Await<Belvevik.RoboPuppy.Event>("GET_PENDING_BATTLES_RESPONSE", new Belvevik.Kotr.Context.Events.Battle.GetPendingBattlesEvent("incoming"));
			_net.Servers.State.Battles.Clear();
			Deploy(Belvevik.Kotr.Model.CommanderState.ATTACKING);
			CommanderStatus status = OpenCommanders(CommandersScreen.ScreenMode.ARMY_MANAGEMENT).GetComponentInChildren<CommanderStatus>();
			CommanderTargetInfo target = Prefabs.Get<CommanderTargetInfo>(status, "_targetInfoWidget");
			Assert.True(target.gameObject.activeInHierarchy);
			Assert.StartsWith("00:00:", Prefabs.Get<UILabel>(target, "_progressText").text);
			Assert.InRange(Prefabs.Get<SimpleProgressBar>(target, "_progressBar").Progress, 0.25f, 0.75f);
			Assert.False(Prefabs.Get<UISprite>(target, "_icon").gameObject.activeSelf);

			ArmyStatus army = Prefabs.Make<ArmyStatus>();
			army.InitWidgetMediator();
			army.SelectedCommanderId = 1;
			Assert.Equal("5:5", Prefabs.Get<UILabel>(army, "_assignmentLabel").text);
			Assert.True(Prefabs.Get<UILabel>(army, "_assignmentLabel").gameObject.activeSelf);
			Deploy(Belvevik.Kotr.Model.CommanderState.HOLDING);
			army.SelectedCommanderId = 1;
			Assert.False(Prefabs.Get<UILabel>(army, "_assignmentLabel").gameObject.activeSelf);
			Assert.True(Prefabs.Get<UIImageButton>(army, "_viewButton").gameObject.activeSelf);
		}

		/// <summary>A squad holding a tile: its commander's action tab offers it on the map and a recall.</summary>
		[Fact]
		public void HoldingCommander_ActionTabOffersMapAndRecall()
		{
			Deploy(Belvevik.Kotr.Model.CommanderState.HOLDING);
			CommanderActionTab tab = Prefabs.Make<CommanderActionTab>();
			Prefabs.Get<GameObject>(tab, "_centeredBackground").AddComponent<UISprite>();
			tab.SetCommanderData(((Belvevik.Kotr.Api.ICommanderService)_net.Context.Services.GetService(Belvevik.Kotr.Context.KotrContext.ServiceType.COMMANDER_SERVICE)).GetCommander(1));

			Assert.Equal(new[] { CommanderActionButton.CommanderActions.ShowInCommandersScreen, CommanderActionButton.CommanderActions.ViewOnMap, CommanderActionButton.CommanderActions.Recall },
				tab.GetComponentsInChildren<CommanderActionButton>(true).Select(b => b.GetAction()));
		}

		/// <summary>Editing an army: a slot picked in the troop grid takes the next reserve troop and the count typed
		/// in, capped by the army points the level gives (40 of 50 in reserve); confirming saves the army, and the
		/// grid and army points show the saved troops.</summary>
		[Fact]
		public void EditArmyTroopsAndSave()
		{
			Commander(1)["army"]["troops"] = SJ.Parse("[{\"unit_id\":0,\"count\":0,\"injured_count\":0,\"equipment\":[]}]");
			_net.Sync();
			CommandersScreen screen = OpenCommanders(CommandersScreen.ScreenMode.ARMY_MANAGEMENT);
			TroopGridButton slot = screen.GetComponentInChildren<TroopGrid>().GetComponentsInChildren<TroopGridButton>(true)[0];
			Click(Prefabs.Get<UIImageButton>(slot, "_troopButton"));
			ModifySlotWidget modify = screen.GetComponentInChildren<ModifySlotWidget>();
			Click(Prefabs.Get<UIEventListener>(modify, "_nextButton"));
			EngineLoop.RunFrame();
			Type(Prefabs.Get<UIInput>(Prefabs.Get<NumberInput>(modify, "_numberInput"), "_input"), "45");
			Click(Prefabs.Get<UINetworkImageButton>(modify, "_confirmButton"));
			Reply("UPDATE_SQUAD_RESPONSE");
			EngineLoop.RunSeconds(1);

			Assert.Equal(40, (int)Commander(1)["army"]["troops"][0]["count"]);
			Assert.Equal("40", Prefabs.Get<UILabel>(slot, "_troopCount").text);
			ArmyPoints points = screen.GetComponentInChildren<ArmyPoints>();
			Assert.Equal(ArmyPoints.ArmyPointsState.APS_STEADY, points.State);
			Assert.Equal("40/40", Prefabs.Get<UILabel>(points, "_pointsLabel").text);
		}

		/// <summary>A commander's card lists its troop bonuses, as many as the card has rows, and fits its
		/// background to the last of them (one text line at the top, and the padding twice).</summary>
		[Fact]
		public void CommanderCardListsAFullRowOfBonuses()
		{
			global::Servers.State.StaticModel["race_specs"]["TRINITY"]["commanders"][0]["troop_bonuses"] = SJ.Parse("[" + string.Join(",", Enumerable.Repeat("{\"unit_id\":1,\"multiplier\":0.1}", 4)) + "]");
			_net.Await<Belvevik.Kotr.Context.Events.ResponseEvent>("STATIC_SYNC_RESPONSE", new Belvevik.Kotr.Context.Events.StaticSyncEvent());
			_net.Sync();
			CommandersScreen screen = OpenCommanders(CommandersScreen.ScreenMode.ROSTER);
			CommanderStatsWidget stats = screen.GetComponentsInChildren<CommanderVisuals>().Single(v => Prefabs.Get<Belvevik.Kotr.Model.CommanderData>(v, "_commanderData")?.Id == 1).GetComponentInChildren<CommanderStatsWidget>();
			Assert.Equal("+10%", Prefabs.Get<System.Collections.Generic.List<UILabel>>(stats, "_values")[3].text);
			Assert.Equal(31, Prefabs.Get<GameObject>(stats, "_background").GetComponent<UISprite>().height);
		}

		/// <summary>The roster's commander cards: enlisting a locked commander unlocks it, adding puts it on the roster,
		/// removing takes it off again; each card shows its buttons for the new state.</summary>
		[Fact]
		public void UnlockActivateAndDeactivateCommander()
		{
			CommandersScreen screen = OpenCommanders(CommandersScreen.ScreenMode.ROSTER);
			Func<CommanderVisuals> card = () => screen.GetComponentsInChildren<CommanderVisuals>().Single(v => Prefabs.Get<Belvevik.Kotr.Model.CommanderData>(v, "_commanderData")?.Id == 2);
			Func<string, GameObject> button = name => Prefabs.Get<Component>(Prefabs.Get<RosterManagementWidget>(card(), "_managementWidget"), name).gameObject;
			Assert.True(Prefabs.Get<Belvevik.Kotr.Model.CommanderData>(card(), "_commanderData").IsLocked);

			Click(Prefabs.Get<UINetworkImageButton>(Prefabs.Get<BuyCommanderWidget>(card(), "_buyCommanderWidget"), "_enlistButton"));
			Reply("unl_cmd_r");
			Assert.True(button("_addButton").activeSelf);

			Click(button("_addButton").transform);
			Reply("activate_cmd_r");
			Assert.Equal(new[] { 1, 2, -1, -1, -1, -1 }, global::Servers.State.Ints(Player["military"]["commander_roster"]));
			Assert.True(button("_removeButton").activeSelf);

			Click(button("_removeButton").transform);
			Reply("deactivate_cmd_r");
			Assert.True(button("_addButton").activeSelf);
		}

		/// <summary>Buying a commander's next level from its card (gold confirmation turned off): the popup and the
		/// commanders screen close, and the card shows the new level when it opens again.</summary>
		[Fact]
		public void BuyCommanderXp()
		{
			Commander(1)["exp"] = 60;
			Commander(1)["level_up_cost"] = SJ.Parse("{\"gold_cost\":5,\"can_buy\":true,\"next_level_xp\":100}");
			Player["resources"]["premium_currency"] = 10;
			_net.Sync();
			string confirm = string.Format(SettingsPanel.GOLD_CONFIRM_PLAYER_PREF_KEY, _net.UserId);
			PlayerPrefs.SetInt(confirm, 0);
			CommandersScreen screen = OpenCommanders(CommandersScreen.ScreenMode.ROSTER);
			Func<CommanderInfo> info = () => screen.GetComponentsInChildren<CommanderInfo>().Single(i => Prefabs.Get<Belvevik.Kotr.Model.CommanderData>(i, "_currentCommander")?.Id == 1);
			Assert.Equal("1", Prefabs.Get<UILabel>(info(), "_currentLevelLabel").text);

			Click(Prefabs.Get<UIEventListener>(info(), "_nextLevelButton"));
			EngineLoop.RunSeconds(1);
			CommanderNextLevelPopup popup = UnityEngine.Object.FindObjectOfType<CommanderNextLevelPopup>();
			Click(Prefabs.Get<UIEventListener>(Prefabs.Get<PremiumButton>(popup, "_purchaseButton"), "_eventListener"));
			Reply("buy_xp_r");
			EngineLoop.RunSeconds(1);

			Assert.False(popup != null && popup.gameObject.activeInHierarchy);
			Assert.False(ClientSingleton.Instance.UIStateManager.IsShowing(CommandersScreen.RES_ID));
			screen = OpenCommanders(CommandersScreen.ScreenMode.ROSTER);
			Assert.Equal("2", Prefabs.Get<UILabel>(info(), "_currentLevelLabel").text);
			PlayerPrefs.DeleteKey(confirm);
		}

		/// <summary>Researching equipment from the military screen's equipment tab: the first item of the troop is
		/// picked, its research is queued with the keep's researcher and the column shows it in progress.</summary>
		[Fact]
		public void ResearchEquipment()
		{
			var states = ClientSingleton.Instance.UIStateManager;
			GameObject go = states.InstantiateUI("MilitaryScreen");
			states.ShowUI(go);
			EngineLoop.RunSeconds(1);
			Click(go.GetComponentsInChildren<DigitTabWidget>().Single(t => t.Data.id == MilitaryScreen.View.EQUIPMENT.ToString()));
			EngineLoop.RunSeconds(1);
			EquipmentInfoColumn info = go.GetComponentInChildren<EquipmentInfoColumn>();

			Click(Prefabs.Get<PrefabInstantiator>(info, "_timeButtonHolder").Object.GetComponent<TimeButton>().GetEventListener());
			Reply("s_res");
			EngineLoop.RunSeconds(1.5f);

			Assert.Equal(11, (int)Player["pending_tasks"].AsObject().Single().Value["item_id"]);
			Assert.Equal("IN_PROGRESS", Prefabs.Get<object>(info, "_mode").ToString());
		}

		/// <summary>Equipping a troop slot: the slot's equipment button opens the equipment panel, the researched
		/// level-two weapon replaces the base one, and confirming saves the army with it.</summary>
		[Fact]
		public void EquipTroops()
		{
			Commander(1)["army"]["troops"] = SJ.Parse("[{\"unit_id\":1,\"count\":10,\"injured_count\":0,\"equipment\":[11]}]");
			Player["military"]["available_equipment"] = SJ.Parse("[11,12]");
			_net.Sync();
			CommandersScreen screen = OpenCommanders(CommandersScreen.ScreenMode.ARMY_MANAGEMENT);
			TroopGridButton slot = screen.GetComponentInChildren<TroopGrid>().GetComponentsInChildren<TroopGridButton>(true)[0];
			Click(Prefabs.Get<UIImageButton>(slot, "_equipmentButton"));
			EngineLoop.RunFrame();
			EquipmentSelectPanel panel = screen.GetComponentInChildren<EquipmentSelectPanel>();
			StatusButton weapon = panel.GetComponentsInChildren<Belvevik.Kotr.View.Shared.Mil2.EquipmentStatusButton>().Single(b => b.Equipment?.Id == 12).GetComponent<StatusButton>();
			Click(Prefabs.Get<UIEventListener>(weapon, "_touchEventListener"));
			Click(Prefabs.Get<UIEventListener>(panel, "_confirmButton"));
			Reply("UPDATE_SQUAD_RESPONSE");

			Assert.Equal(new[] { 12 }, global::Servers.State.Ints(Commander(1)["army"]["troops"][0]["equipment"]));
			Assert.True(panel == null || !panel.gameObject.activeInHierarchy);
		}

		/// <summary>Equipping a troop slot with a kind of equipment it holds none of yet: the picked armour is saved
		/// beside its weapon.</summary>
		[Fact]
		public void EquipTroopsWithANewKindOfEquipment()
		{
			global::Servers.State.StaticModel["race_specs"]["TRINITY"]["military"]["equipment"].AsArray().Add(SJ.Parse("{\"id\":13,\"type\":3,\"attack_mod\":0," +
				"\"hit_points_mod\":2,\"speed_mod\":0,\"carry_mod\":0,\"equipment_points\":1,\"silver_cost\":10,\"research_time\":60,\"unit_id\":1,\"prereq_id\":0}"));
			_net.Await<Belvevik.Kotr.Context.Events.ResponseEvent>("STATIC_SYNC_RESPONSE", new Belvevik.Kotr.Context.Events.StaticSyncEvent());
			Commander(1)["army"]["troops"] = SJ.Parse("[{\"unit_id\":1,\"count\":10,\"injured_count\":0,\"equipment\":[11]}]");
			Player["military"]["available_equipment"] = SJ.Parse("[11,13]");
			_net.Sync();
			CommandersScreen screen = OpenCommanders(CommandersScreen.ScreenMode.ARMY_MANAGEMENT);
			Click(Prefabs.Get<UIImageButton>(screen.GetComponentInChildren<TroopGrid>().GetComponentsInChildren<TroopGridButton>(true)[0], "_equipmentButton"));
			EngineLoop.RunFrame();
			EquipmentSelectPanel panel = screen.GetComponentInChildren<EquipmentSelectPanel>();
			StatusButton armour = panel.GetComponentsInChildren<Belvevik.Kotr.View.Shared.Mil2.EquipmentStatusButton>().Single(b => b.Equipment?.Id == 13).GetComponent<StatusButton>();
			Click(Prefabs.Get<UIEventListener>(armour, "_touchEventListener"));
			Click(Prefabs.Get<UIEventListener>(panel, "_confirmButton"));
			Reply("UPDATE_SQUAD_RESPONSE");

			Assert.Equal(new[] { 11, 13 }, global::Servers.State.Ints(Commander(1)["army"]["troops"][0]["equipment"]));
		}

		/// <summary>The keep's tech tree shows the built upgrade in the built colour, the one it unlocks as available
		/// and the one after that as not yet available.</summary>
		[Fact]
		public void TechTreeShowsWhatIsUnlocked()
		{
			Player["districts"]["KEEP"]["completed_upgrades"] = SJ.Parse("[\"KEEP_1\"]");
			_net.Sync();
			var states = ClientSingleton.Instance.UIStateManager;
			GameObject go = states.InstantiateUI("TechTree");
			states.ShowUI(go);
			EngineLoop.RunSeconds(1);
			TechTree tree = go.GetComponent<TechTree>();
			Func<string, Color> border = id => tree._contents.Find(id).GetComponent<TechTreeNode>()._border.color;

			Assert.Equal(Color.green, border("KEEP_1"));
			Assert.Equal(Color.white, border("KEEP_2"));
			Assert.Equal(Color.grey, border("KEEP_3"));
		}

		/// <summary>An army slot steps only through reserve troops the commander's level commands: at level 1 unit 2
		/// (commanded from level 2) is passed over.</summary>
		[Fact]
		public void ArmySlotOffersOnlyTroopsTheLevelCommands()
		{
			Commander(1)["army"]["troops"] = SJ.Parse("[{\"unit_id\":0,\"count\":0,\"injured_count\":0,\"equipment\":[]}]");
			Player["military"]["troop_pool"]["2"] = SJ.Parse("{\"count\":50,\"unlocked\":true}");
			_net.Sync();
			CommandersScreen screen = OpenCommanders(CommandersScreen.ScreenMode.ARMY_MANAGEMENT);
			Click(Prefabs.Get<UIImageButton>(screen.GetComponentInChildren<TroopGrid>().GetComponentsInChildren<TroopGridButton>(true)[0], "_troopButton"));
			ModifySlotWidget modify = screen.GetComponentInChildren<ModifySlotWidget>();
			string unit1 = Belvevik.Shared.Utility.Locale.L10NUtils.Localize("unit_TRINITY_UNIT_short_1");

			Click(Prefabs.Get<UIEventListener>(modify, "_nextButton"));
			Assert.Equal(unit1, Prefabs.Get<UILabel>(modify, "_troopLabel").text);
			Click(Prefabs.Get<UIEventListener>(modify, "_nextButton"));
			Assert.Equal(unit1, Prefabs.Get<UILabel>(modify, "_troopLabel").text);
		}

		/// <summary>The commander bar paged to its right view goes back to the left view when the roster changes,
		/// showing the slots on the left.</summary>
		[Fact]
		public void CommanderBarShowsItsLeftViewAgainWhenTheRosterChanges()
		{
			HudCommandersBar bar = Prefabs.Make<HudCommandersBar>();
			EngineLoop.RunSeconds(0.5f);
			Click(Prefabs.Get<UIImageButton>(bar, "_rightButton"));
			Assert.False(bar.GetCommanderButtons()[0].gameObject.activeSelf);

			bar.SetNumCommandersRostered(2);
			Assert.True(bar.GetCommanderButtons()[0].gameObject.activeSelf);
			Assert.False(bar.GetCommanderButtons()[5].gameObject.activeSelf);
		}

		/// <summary>Setting the kingdom's defences: with the commander bar's idle commander picked, the keep's slot on
		/// the defences screen assigns it there, and the slot then shows it with a remove button.</summary>
		[Fact]
		public void SetDefenses()
		{
			var states = ClientSingleton.Instance.UIStateManager;
			states.SceneComponents["MapCommanderBar"] = Prefabs.Make<HudCommandersBar>();
			EngineLoop.RunSeconds(0.5f);
			GameObject go = states.InstantiateUI("DefensesScreen");
			states.ShowUI(go);
			EngineLoop.RunSeconds(1);
			CommanderStateView keep = Prefabs.Get<System.Collections.Generic.List<CommanderStateView>>(go.GetComponent<DefensesScreen>(), "_statusButtons").Single(v => v.name == "KEEP");
			Assert.Equal(CommanderStateView.ButtonState.Assign, keep.ActionState);

			Click(Prefabs.Get<UIEventListener>(keep.GetComponent<StatusButton>(), "_touchEventListener"));
			Reply("activate_cmd_r");
			EngineLoop.RunSeconds(1);

			Assert.Equal(new[] { 1, 0, 0, 0, 0 }, global::Servers.State.Ints(Player["military"]["defences"]["commander_roster"]));
			Assert.Equal(1, keep.CommanderId);
			Assert.Equal(CommanderStateView.ButtonState.Remove, keep.ActionState);
		}
	}
}
