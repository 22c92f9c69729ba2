using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Belvevik.Gripeclient.Service;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;
using UnityEngine;
using Xunit;
using SJ = System.Text.Json.Nodes.JsonNode;

namespace Belvevik.Tests
{
	/// <summary>
	/// Area E (social and HUD) of the game client: its screens made on GameObjects through the engine
	/// stand-in (Prefabs), clicked through their NGUI listeners, through their mediators and KotrContext
	/// against the server stand-in signed in through the shared NetworkFixture.
	/// </summary>
	[Collection("Engine")]
	public class SocialTests : IClassFixture<NetworkFixture>, IDisposable
	{
		readonly NetworkFixture _net;
		readonly HashSet<UnityEngine.Object> _before = new HashSet<UnityEngine.Object>(UnityEngine.Resources.FindObjectsOfTypeAll(typeof(GameObject)));

		/// <summary>Prefab names that differ from their component's name.</summary>
		static readonly Dictionary<string, string> Aliases = new Dictionary<string, string>
		{
			{ "DigitWidgetColumn", "DigitWidgetContainer" }, { "DigitWidgetRow", "DigitWidgetContainer" }, { "DividerWidget", "Divider" },
			{ "LeaderboardRealmGlobalWidget", "RealmGlobalWidget" }, { "AllianceMemberHeader", "AllianceMembersHeader" },
			{ "AllAlliancesHeader", "AllianceMembersHeader" }, { "BattleReport", "BattleReportUI" }, { "TournamentPlayerRow", "LeaderboardRow" },
			{ "AllianceDialog", "AllianceDialogMediatedUI" }, { "BattleListItem", "BattleReportListItem" }, { "ScoutListItem", "ScoutReportListItem" },
		};

		/// <summary>What a screen's prefab holds beyond the objects its fields name: components beside them, and
		/// the prefabs its PrefabInstantiators make.</summary>
		static readonly Dictionary<string, Action<GameObject>> Extras = new Dictionary<string, Action<GameObject>>
		{
			{ "LeaderboardsScreen", go =>
				{
					go.AddComponent<CachedUIMediatorManager>();
					foreach (string tab in new[] { "_tabLevelButton", "_tabPlayerButton", "_tabAlliancesButton", "_tabTournamentButton" })
						Prefabs.Get<UIEventListener>(go.GetComponent<LeaderboardsScreen>(), tab).gameObject.AddComponent<RadioButton>();
				} },
			{ "BuyGoldScreen", go => go.AddComponent<TweenScale>() },
			{ "BattleListItem", go =>
				{
					go.AddComponent<UIDragPanelContents>();
					Prefabs.Set(Prefabs.Get<AttackedDistrictsWidget>(go.GetComponent<BattleReportListItem>(), "_attackedDisticts"), "_itemPrefab",
						Load("SingleAttackedDistrictGridItem", typeof(GameObject)));
				} },
			{ "BattleReport", go =>
				{
					var detail = Prefabs.Get<BattleResultDetailWidget>(go.GetComponent<BattleReportUI>(), "_resultDetail");
					var labels = new UILabel[3];
					for (int i = 0; i < 3; i++)
					{
						labels[i] = new GameObject("label" + i).AddComponent<UILabel>();
						labels[i].transform.parent = detail.transform;
					}
					Prefabs.Set(detail, "_labelArr", labels);
					Prefabs.Set(detail, "_positions", new Vector3[3]);
				} },
			{ "ScoutListItem", go => go.AddComponent<UIDragPanelContents>() },
			{ "AllianceDialog", go =>
				{
					foreach (string button in new[] { "_confirmButton", "_cancelButton" })
						Prefabs.Get<UINetworkImageButton>(go.GetComponent<AllianceDialogMediatedUI>(), button).gameObject.AddComponent<UIEventListener>();
				} },
			{ "InputAlert", go =>
				{
					foreach (string button in new[] { "_confirmButton", "_cancelButton" })
						Prefabs.Get<GameObject>(go.GetComponent<InputAlert>(), button).AddComponent<UIEventListener>();
				} },
			{ "SettingsPanel", go => Prefabs.Get<UIEventListener>(go.GetComponent<SettingsPanel>(), "_changeNameBtn").gameObject.AddComponent<UIImageButton>() },
			{ "Alert", go =>
				{
					foreach (string button in new[] { "_confirmButtonCenter", "_confirmButton", "_cancelButton" })
						Prefabs.Get<GameObject>(go.GetComponent<Alert>(), button).AddComponent<UIEventListener>();
				} },
			{ "PlayerLevelRankingView", go => Prefabs.Set(go.GetComponent<RankingView>(), "myViewMode", LeaderboardsScreen.CurrentViewMode.MY_LEVEL | LeaderboardsScreen.CurrentViewMode.PLAYER) },
			{ "AlliancesRankingView", go => Prefabs.Set(go.GetComponent<RankingView>(), "myViewMode", LeaderboardsScreen.CurrentViewMode.ALLIANCES) },
			{ "AllianceMembersView", go => Prefabs.Set(go.GetComponent<RankingView>(), "myViewMode", LeaderboardsScreen.CurrentViewMode.ALLIANCEMEMBERS) },
			{ "LeaderboardTable", go => go.AddComponent<DigitWidgetContainerBounds>() },
			{ "LeaderboardRow", go => go.AddComponent<DigitWidgetContainerBounds>() },
			{ "DigitScrollList", go => Prefabs.Get<DigitWidgetContainer>(go.GetComponent<DigitScrollList>(), "_digitContainer").gameObject.AddComponent<UIPanel>() },
			{ "LeaderboardSelectWidget", go =>
				{
					// two radio groups: the scope and the leaderboard type
					foreach (string[] group in new[] { new[] { "_realmButton", "_globalButton" }, new[] { "_battleButton", "_militaryButton", "_economyButton", "_killsButton" } })
					{
						var holder = new GameObject("tabs");
						holder.transform.parent = go.transform;
						foreach (string tab in group)
						{
							GameObject button = Prefabs.Get<UIEventListener>(go.GetComponent<LeaderboardSelectWidget>(), tab).gameObject;
							button.transform.parent = holder.transform;
							button.AddComponent<RadioButton>();
						}
					}
				} },
			{ "TournamentInfoWidget", go =>
				{
					foreach (string radio in new[] { "_longDescriptionRadio", "_longDescriptionCloseRadio" })
						Prefabs.Get<RadioButton>(go.GetComponent<TournamentInfoWidget>(), radio).gameObject.AddComponent<UIEventListener>();
				} },
			{ "LoginDefenseReportScreen", go => Instantiators(go.GetComponent<LoginDefenseReportScreen>(),
				("_titleHolder", "DefenseReportTitle"), ("_defeatedHolder", "LoginDefenseReportWidget"), ("_commandersAndReportListHolder", "CommandersAndReportListWidget")) },
			{ "CommandersAndReportListWidget", go => Instantiators(go.GetComponent<CommandersAndReportListWidget>(), ("_reportsListHolder", "DigitScrollList"),
				("_keepCommanderHolder", "DefenseReportCommanderButton"), ("_timberCommanderHolder", "DefenseReportCommanderButton"), ("_stoneCommanderHolder", "DefenseReportCommanderButton"),
				("_oreCommanderHolder", "DefenseReportCommanderButton"), ("_foodCommanderHolder", "DefenseReportCommanderButton")) },
			{ "DefenceSigilButton", go => Instantiators(go.GetComponent<DefenceSigilButton>(), ("_sigilHolder", "SigilButton")) },
			{ "TournamentRankingView", go =>
				{
					var view = go.GetComponent<TournamentRankingView>();
					Prefabs.Set(view, "myViewMode", LeaderboardsScreen.CurrentViewMode.TOURNAMENT);
					foreach (var holder in new[] { ("_tabHolder", "DigitScrollTabsWidget"), ("_infoHolder", "TournamentInfoWidget"),
						("_rewardsHolder", "TournamentRewardsWidget"), ("_descriptionHolder", "TournamentLongDescription"), ("_tableHolder", "LeaderboardTable") })
						Prefabs.Set(Prefabs.Get<PrefabInstantiator>(view, holder.Item1), "_prefabToInstantiate", Load(holder.Item2, typeof(GameObject)));
				} },
		};
		static void Instantiators(Component owner, params (string holder, string prefab)[] holders)
		{
			foreach (var h in holders) Prefabs.Set(Prefabs.Get<PrefabInstantiator>(owner, h.holder), "_prefabToInstantiate", Load(h.prefab, typeof(GameObject)));
		}

		static readonly HashSet<GameObject> Finished = new HashSet<GameObject>();

		static UnityEngine.Object Load(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1), alias;
			var prefab = Prefabs.Load(Aliases.TryGetValue(name, out alias) ? alias : path, type) as GameObject;
			Action<GameObject> extra;
			if (prefab != null && Extras.TryGetValue(name, out extra) && Finished.Add(prefab)) extra(prefab);
			return prefab;
		}

		/// <summary>Opens the screen through the UI state manager, as the game's buttons do.</summary>
		static T Open<T>(string resId, params object[] args) where T : Component
		{
			var ui = ClientSingleton.Instance.UIStateManager;
			GameObject go = ui.InstantiateUI(resId, args);
			ui.ShowUI(go);
			// shown once the UIs queued before it (a closing alert) are through
			Until(() => go.activeInHierarchy, resId + " shown");
			EngineLoop.RunFrames(2);
			return go.GetComponent<T>();
		}

		/// <summary>The screen another one opened, once the UI state manager shows it.</summary>
		static T Shown<T>() where T : Component
		{
			Until(() => UnityEngine.Object.FindObjectsOfType<T>().Any(), typeof(T).Name + " shown");
			EngineLoop.RunFrames(2);
			return UnityEngine.Object.FindObjectsOfType<T>().Last();
		}

		/// <summary>Runs frames until the condition holds (server replies come in on later frames).</summary>
		static void Until(Func<bool> condition, string what)
		{
			Assert.True(EngineLoop.RunUntil(condition, 10f), what);
		}

		public SocialTests(NetworkFixture net)
		{
			_net = net;
			EngineLoop.ResourceLoader = Load;
			// Tests that reset the engine drop every object, prefabs kept for their names among them.
			var made = (Dictionary<string, GameObject>)typeof(Prefabs).GetField("Made", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			foreach (string gone in made.Where(p => p.Value == null).Select(p => p.Key).ToList()) made.Remove(gone);
			// ClientSingleton puts the device clock on the context; the fixture's syncs run on its own clock.
			var clock = Ctx.DateTimeFactory;
			Prefabs.Scene("ngui_atlases", "sfx");
			Ctx.DateTimeFactory = clock;
			// the client's coroutines run on the singleton's starter when the fixture's went with a reset
			if ((Ctx.CoroutineStarter as MonoBehaviour) == null)
				Ctx.CoroutineStarter = ClientSingleton.Instance.GetComponent<Belvevik.Shared.Utility.CrossPlatform.CrossPlatformCoroutineStarter>();
			// as the sign-in does once the accounts server is known; the UIs of earlier tests' scenes are gone
			ClientSingleton.Instance.SetupMetricsManager();
			((Belvevik.StateManager.Manager.UIStateManager)ClientSingleton.Instance.UIStateManager).SetupSceneCache();
			if (Ctx.Model.Kingdom.RaceSpec == null)
			{
				Player["kingdom"]["race_spec"] = "TRINITY";
				_net.Sync();
			}
		}

		public void Dispose()
		{
			// The screens and alerts this test opened leave the UI state manager with it, as on a scene change.
			((Belvevik.StateManager.Manager.UIStateManager)ClientSingleton.Instance.UIStateManager).SetupSceneCache();
			foreach (GameObject go in UnityEngine.Resources.FindObjectsOfTypeAll(typeof(GameObject)))
				if (!_before.Contains(go) && go.transform.parent == null && go.GetComponent<ClientSingleton>() == null && go.name != "prefabs" && !go.name.EndsWith("Anchor"))
					UnityEngine.Object.DestroyImmediate(go);
		}

		KotrContext Ctx { get { return _net.Context; } }
		JsonObject Player { get { return _net.Servers.State.PlayerById(_net.UserId); } }
		string KingdomName { get { return Ctx.Model.Kingdom.Name; } }

		static void Click(Component c) { UICamera.Notify(c.gameObject, "OnClick", null); }

		static void Type(UIInput input, string text)
		{
			input.text = "";
			UICamera.Notify(input.gameObject, "OnInput", text + "\n");
		}

		// ---------------------------------------------------------------- chat

		/// <summary>The client's chat service on the context, connected to the chat stand-in.</summary>
		WebSocketChatService Chat()
		{
			var chat = Ctx.Services.GetService(KotrContext.ServiceType.CHAT_SERVICE) as WebSocketChatService;
			if (chat == null)
			{
				chat = new WebSocketChatService();
				Ctx.SetupChat(chat);
			}
			// A fresh connection for each screen, as after a reconnect: it identifies and joins its channels again.
			Ctx.ForceReconnect();
			Assert.True(EngineLoop.RunUntil(chat.IsConnected, 10f), "chat not connected");
			return chat;
		}

		ChatScreen OpenChat()
		{
			Chat();
			ChatScreen screen = Prefabs.Make<ChatScreen>();
			EngineLoop.RunSeconds(1.5f);
			return screen;
		}

		static string Log(ChatScreen screen) { return Prefabs.Get<UILabel>(screen, "_chatLog").text; }

		/// <summary>Runs the screen's periodic updates until its log shows the text.</summary>
		static void WaitForLog(ChatScreen screen, string text)
		{
			Assert.True(EngineLoop.RunUntil(() => { EngineLoop.RunSeconds(0.5f); return Log(screen).Contains(text); }, 10f), "log: " + Log(screen));
		}

		[Fact]
		public void ChatSendsToTheGlobalChannelAndShowsWhatAnotherConnectionSays()
		{
			ChatScreen screen = OpenChat();
			using (var rival = new ChatPeer(_net.Servers.ChatPort, NetworkFixture.Rival, "global"))
			{
				Click(Prefabs.Get<UIEventListener>(screen, "_globalTab"));
				Type(screen._input, "hello realm");
				JsonObject said = rival.Next("global");
				Assert.Equal("hello realm", (string)said["msg"]);
				Assert.Equal(KingdomName, (string)said["name"]);
				Assert.Equal("", screen._input.text);

				rival.Say("global", "welcome");
				WaitForLog(screen, NetworkFixture.Rival + ": welcome");
				Assert.StartsWith("0m ", screen.ChatEntries.Last().Age); // stamped just now
			}
		}

		[Fact]
		public void ChatJoinsTheAllianceChannelAndReceivesPrivateMessages()
		{
			_net.Servers.State.Alliances["al1"] = new JsonObject
			{
				["_id"] = "al1", ["name"] = "Wolves", ["sigil"] = "", ["members"] = new JsonArray(_net.UserId),
				["pending_members"] = new JsonArray(), ["shrines"] = new JsonArray()
			};
			Player["kingdom"]["alliance"] = "al1";
			_net.Sync();
			try
			{
				ChatScreen screen = OpenChat();
				GameObject allianceTab = Prefabs.Get<UIEventListener>(screen, "_allianceTab").gameObject;
				Assert.True(EngineLoop.RunUntil(() => allianceTab.activeSelf, 10f));
				Assert.Equal("Wolves", Prefabs.Get<UILabel>(screen, "_allianceLabel").text);

				using (var ally = new ChatPeer(_net.Servers.ChatPort, NetworkFixture.Rival, "a:al1", NetworkFixture.Rival))
				{
					Click(Prefabs.Get<UIEventListener>(screen, "_allianceTab"));
					ally.Say("a:al1", "rally at dawn");
					WaitForLog(screen, "rally at dawn");

					ally.Whisper(KingdomName, "psst");
					WaitForLog(screen, "psst");

					Type(screen._input, "@" + NetworkFixture.Rival + "@see you");
					Assert.Equal("see you", (string)ally.Next(NetworkFixture.Rival)["msg"]);
				}
			}
			finally
			{
				Player["kingdom"]["alliance"] = "";
				_net.Servers.State.Alliances.Remove("al1");
				_net.Sync();
				ChatScreen.AllianceChat = false;
			}
		}

		/// <summary>Messages go out through the swear filter: a listed word arrives starred.</summary>
		[Fact]
		public void ChatCensorsListedWords()
		{
			ChatScreen screen = OpenChat();
			const string word = "darn";
			if (!ClientSingleton.Instance.SwearFilter.CensoredWords.Contains(word)) ClientSingleton.Instance.SwearFilter.CensoredWords.Add(word);
			using (var rival = new ChatPeer(_net.Servers.ChatPort, NetworkFixture.Rival, "global"))
			{
				Click(Prefabs.Get<UIEventListener>(screen, "_globalTab"));
				Type(screen._input, "you " + word);
				Assert.Equal("you " + new string('*', word.Length), (string)rival.Next("global")["msg"]);
			}
			Assert.False(ClientSingleton.Instance.SwearFilter.ContaintsProfanity("you x" + word + "x"));
		}

		/// <summary>The chat panel, opened full screen as saved and closed from there, opens at normal size again when its
		/// bubble is tapped.</summary>
		[Fact]
		public void ChatClosedFromFullScreenReopensAtNormalSize()
		{
			var tutorial = ClientSingleton.Instance.TutorialManager;
			bool done = tutorial.TutorialComplete;
			Prefabs.Set(tutorial, "_isComplete", true);
			PlayerPrefs.SetInt("objectives_state", 1); // full screen
			try
			{
				ObjectivesAndChat chat = Prefabs.Make<ObjectivesAndChat>();
				foreach (string button in new[] { "_collapseChatButton", "_expandChatButton", "_downChatFromTopButton", "_doubleDownChatButton", "_chatBubble" })
					Prefabs.Get<GameObject>(chat, button).AddComponent<UIEventListener>();
				EngineLoop.RunFrame();
				GameObject fullScreenClose = Prefabs.Get<GameObject>(chat, "_doubleDownChatButton");
				Assert.True(fullScreenClose.activeSelf);

				Click(fullScreenClose.GetComponent<UIEventListener>());
				Click(Prefabs.Get<GameObject>(chat, "_chatBubble").GetComponent<UIEventListener>());
				Assert.False(fullScreenClose.activeSelf);
				Assert.True(Prefabs.Get<GameObject>(chat, "_expandChatButton").activeSelf);
			}
			finally
			{
				Prefabs.Set(tutorial, "_isComplete", done);
				PlayerPrefs.DeleteKey("objectives_state");
			}
		}

		/// <summary>With the chat server gone the client retries at most MAX_CHAT_RECONNECTIONS times, then the
		/// screen offers its reconnect button, which starts over.</summary>
		[Fact]
		public void ChatStopsRetryingAtTheLimitAndReconnectsOnRequest()
		{
			ChatScreen screen = OpenChat();
			FieldInfo address = typeof(KotrContext).GetField("_chatServerAddress", BindingFlags.Instance | BindingFlags.NonPublic);
			object saved = address.GetValue(Ctx);
			address.SetValue(Ctx, "127.0.0.1:9");
			try
			{
				Ctx.DisconnectChat();
				GameObject reconnect = Prefabs.Get<UIEventListener>(screen, "_reconnectButton").gameObject;
				Assert.True(EngineLoop.RunUntil(() => { EngineLoop.RunSeconds(5); return reconnect.activeSelf; }, 30f));
				Assert.True(Prefabs.Get<GameObject>(screen, "_offlineNotice").activeSelf);

				address.SetValue(Ctx, saved);
				Click(reconnect.GetComponent<UIEventListener>());
				Assert.True(EngineLoop.RunUntil(() => { EngineLoop.RunSeconds(1); return !Prefabs.Get<GameObject>(screen, "_offlineNotice").activeSelf; }, 10f));
				Assert.False(reconnect.activeSelf);
				// Retries already waiting run out (the longest waits about a minute) and find the chat connected.
				EngineLoop.RunSeconds(60);
				Assert.True(Chat().IsConnected());
			}
			finally
			{
				address.SetValue(Ctx, saved);
			}
		}
		// ---------------------------------------------------------------- leaderboards

		/// <summary>The players' leaderboard: the player's own ranking on the left, the kingdoms ranked by the
		/// server in the tables, each row named from its kingdom's info.</summary>
		[Fact]
		public void LeaderboardsShowTheUserRankingAndTheRankedKingdoms()
		{
			_net.Servers.State.PlayerById(NetworkFixture.Rival)["kingdom"]["xp"] = 900;
			var screen = Open<LeaderboardsScreen>("LeaderboardsScreen", new LeaderboardsScreen.LeaderboardsScreenArgs { mode = LeaderboardsScreen.CurrentViewMode.PLAYER });
			var view = screen.GetComponentInChildren<PlayerLevelRankingView>();
			var user = Prefabs.Get<UserRankingWidget>(view, "_userRankingWidget");
			Until(() => Prefabs.Get<UILabel>(user, "_playerName").text == KingdomName, "user ranking");
			Assert.Equal("2", Prefabs.Get<UILabel>(user, "_ranking").text);

			Until(() => !view.RefreshInProgress, "leaderboard");
			var rows = Prefabs.Get<FixedSizeList<object[]>>(view, "_topThreeData").Select(r => (LeaderboardRowData)r[0]).ToList();
			Until(() => rows.All(r => r.playerName != "?"), "kingdom names");
			Assert.Equal(new[] { (string)_net.Servers.State.PlayerById(NetworkFixture.Rival)["kingdom"]["name"], KingdomName }, rows.Select(r => r.playerName));
			Assert.True(rows[1].playersRow);
		}
		// ---------------------------------------------------------------- store

		/// <summary>The last alert shown and still open, by its title.</summary>
		static string AlertTitle()
		{
			Alert alert = UnityEngine.Object.FindObjectsOfType<Alert>().LastOrDefault();
			return alert == null ? null : Prefabs.Get<UILabel>(alert, "_title").text;
		}

		static readonly PurchasableItem Gold = new PurchasableItem
		{
			LocalId = "gold_100", name = "100 Gold", localizedPriceString = "$0.99", priceInLocalCurrency = 0.99m, isoCurrencySymbol = "usd", countryCode = "us"
		};

		/// <summary>Buy gold: the rows come from the payments server's store items priced by the platform store;
		/// buying one ends unpaid (the billing stand-in takes no payment) with the failure alert, and no gold.</summary>
		[Fact]
		public void BuyGoldListsTheStoreItemsAndAPurchaseEndsUnpaid()
		{
			Unibiller.StoreItems = new[] { Gold };
			int gold = Ctx.Model.Resources.PremiumCurrency;
			var screen = Open<BuyGoldScreen>("BuyGoldScreen");
			Until(() => screen.ItemsRetrieved, "store items");
			BuyGoldRow row = screen.GetComponentsInChildren<BuyGoldRow>(true).Single();
			Assert.Equal("100", Prefabs.Get<UILabel>(row, "_qtyLabel").text);
			Assert.Equal("$0.99", Prefabs.Get<UILabel>(row, "_priceLabel").text);

			Click(Prefabs.Get<UIEventListener>(row, "_buyButtonListener"));
			Until(() => AlertTitle() == "transaction_error", "purchase failed alert");
			Assert.False(screen.PurchaseApplied);
			Assert.Equal(gold, Ctx.Model.Resources.PremiumCurrency);
		}

		/// <summary>A platform store that lists nothing is a store not ready: the screen shows no rows and says
		/// the service has no products.</summary>
		[Fact]
		public void BuyGoldWithAnEmptyPlatformStoreShowsNoProducts()
		{
			Unibiller.StoreItems = new PurchasableItem[0];
			var screen = Open<BuyGoldScreen>("BuyGoldScreen");
			Until(() => AlertTitle() == "payment_service_error", "no products alert");
			Assert.Equal("payment_service_noproducts", Prefabs.Get<UILabel>(UnityEngine.Object.FindObjectsOfType<Alert>().Last(), "_body").text);
			Assert.False(screen.ItemsRetrieved);
			Assert.Empty(screen.GetComponentsInChildren<BuyGoldRow>(true));
		}
		// ---------------------------------------------------------------- settings

		/// <summary>Settings: the sound slider's volume is kept in PlayerPrefs; a rename typed in the input alert
		/// goes to the accounts server, is confirmed and remembered for the account; contacting support opens the
		/// support page with the player's details.</summary>
		[Fact]
		public void SettingsSaveTheSoundVolumeRenameTheKingdomAndContactSupport()
		{
			var ui = ClientSingleton.Instance.UIStateManager;
			if (!ui.SceneComponents.ContainsKey("CameraController")) ui.SceneComponents["CameraController"] = Prefabs.Make<PanZoom>();
			var panel = Open<SettingsPanel>("SettingsPanel");

			Prefabs.Get<UISlider>(panel, "_sliderSound").sliderValue = 0.25f;
			Assert.Equal(0.25f, PlayerPrefs.GetFloat("sfx_volume"));

			Click(Prefabs.Get<UIEventListener>(panel, "_changeNameBtn"));
			InputAlert input = Shown<InputAlert>();
			Type(Prefabs.Get<UIInput>(input, "_input"), "Eastmarch");
			Click(Prefabs.Get<GameObject>(input, "_confirmButton").transform);
			Until(() => AlertTitle() == "player_change_name_result_ok_title", "rename confirmed");
			Assert.Equal("Eastmarch", (string)Player["kingdom"]["name"]);
			Assert.Equal(1, PlayerPrefs.GetInt(string.Format(SettingsPanel.SET_NAME_PLAYER_PREF_KEY, _net.UserId)));
			_net.Sync();

			Localization.instance.SetCurrentLanguage("English", false);
			Click(Prefabs.Get<UIEventListener>(panel, "_contactSupport"));
			Func<string> opened = () => ClientSingleton.Instance.UnityLogInfo.Select(l => l.name).FirstOrDefault(l => l.StartsWith("Application.OpenURL: "));
			Until(() => opened() != null, "support page");
			string url = opened();
			string data = Encoding.UTF8.GetString(Convert.FromBase64String(System.Net.WebUtility.UrlDecode(url.Substring(url.IndexOf("data=") + 5))));
			Assert.Contains("player_name=Eastmarch", data);
			Assert.Contains("lifetime_spend=0", data);
			Assert.Contains("language=en", data);
		}

		/// <summary>Music plays at the saved music volume, applied once, and the saved volume stays as it was.</summary>
		[Fact]
		public void MusicPlaysAtTheSavedVolumeAndKeepsIt()
		{
			AudioManager audio = ClientSingleton.Instance.AudioManager;
			Prefabs.Scene("music");
			EngineLoop.ResourceLoader = (path, type) => type == typeof(AudioClip) ? new AudioClip() : Load(path, type);
			audio.MusicSourceManager.Volume = 0.5f;
			audio.PlayMusic("music/theme", true);
			Assert.Equal(0.5f, audio.MusicSourceManager.Source.volume);
			Assert.Equal(0.5f, PlayerPrefs.GetFloat("music_volume"));
		}
		// ---------------------------------------------------------------- alliances

		/// <summary>Creating an alliance from the alliance dialog: the name typed in goes to the game server,
		/// which makes the player its first member; the dialog reports the confirmed action and closes.</summary>
		[Fact]
		public void AllianceDialogCreatesAnAllianceLedByThePlayer()
		{
			var dismissed = new List<bool>();
			AllianceDialogMediatedUI.DialogDismissedCallBack callback = (type, confirmed) => dismissed.Add(confirmed);
			var dialog = Open<AllianceDialogMediatedUI>("AllianceDialog", AllianceDialogMediatedUI.AllianceDialogType.Create, callback);
			try
			{
				Type(Prefabs.Get<UIInput>(dialog, "_input"), "Ironwolves");
				Click(Prefabs.Get<UINetworkImageButton>(dialog, "_confirmButton"));
				Until(() => dismissed.Count > 0, "alliance created");
				Assert.True(dismissed.Single());
				string id = (string)Player["kingdom"]["alliance"];
				Assert.Equal("Ironwolves", (string)_net.Servers.State.Alliances[id]["name"]);
				Assert.Equal(_net.UserId, (string)_net.Servers.State.Alliances[id]["members"][0]);
			}
			finally
			{
				Player["kingdom"]["alliance"] = null;
				_net.Sync();
			}
		}
		/// <summary>Alliance rankings: the ranked alliance's row shows its info from the game server; viewing its
		/// members opens the members view with the alliance's name and a row for each member.</summary>
		[Fact]
		public void AllianceRankingShowsTheAllianceInfoAndListsItsMembers()
		{
			var alliances = _net.Servers.State.Alliances;
			alliances["a_wolves"] = new JsonObject { ["name"] = "Wolves", ["sigil"] = null, ["members"] = new JsonArray(NetworkFixture.Rival, _net.UserId),
				["pending_members"] = new JsonArray(), ["shrines"] = new JsonArray() };
			try
			{
				var screen = Open<LeaderboardsScreen>("LeaderboardsScreen", new LeaderboardsScreen.LeaderboardsScreenArgs { mode = LeaderboardsScreen.CurrentViewMode.ALLIANCES });
				var view = screen.GetComponentInChildren<AlliancesRankingView>();
				var rows = Prefabs.Get<FixedSizeList<object[]>>(view, "_topThreeData");
				Until(() => rows.Count > 0 && ((AllianceRowData)rows[0][0]).gotAllianceInfo, "alliance info");
				var row = (AllianceRowData)rows[0][0];
				Assert.Equal(("Wolves", 2), (row.playerName, row.currentSize));

				Assert.Equal("a_wolves", row.rowId);
				row.viewMembersCallback(row.rowId);
				var members = screen.GetComponentInChildren<AllianceMembersView>();
				Until(() => Prefabs.Get<FixedSizeList<object[]>>(members, "_rankingsData").Count == 2, "members listed");
				Assert.Equal("Wolves", Prefabs.Get<UILabel>(Prefabs.Get<AllianceMembersHeader>(members, "_membersHeader"), "_allianceName").text);
				var ids = Prefabs.Get<FixedSizeList<object[]>>(members, "_rankingsData").Select(r => ((AllianceMembersRowData)r[0]).rowId);
				Assert.Equal(new[] { NetworkFixture.Rival, _net.UserId }.OrderBy(i => i), ids.OrderBy(i => i));
			}
			finally { alliances.Remove("a_wolves"); }
		}

		/// <summary>With no alliance ranked yet the alliance rankings load empty.</summary>
		[Fact]
		public void AllianceRankingWithNoAllianceLoadsEmpty()
		{
			_net.Servers.State.Alliances.Clear();
			LeaderboardsScreen screen = null;
			_net.Await<Belvevik.RoboPuppy.Event>("LEADERBOARD_RESPONSE", () => screen = Open<LeaderboardsScreen>("LeaderboardsScreen",
				new LeaderboardsScreen.LeaderboardsScreenArgs { mode = LeaderboardsScreen.CurrentViewMode.ALLIANCES }));
			var view = screen.GetComponentInChildren<AlliancesRankingView>();
			Assert.False(view.RefreshInProgress);
			Assert.Empty(Prefabs.Get<FixedSizeList<object[]>>(view, "_topThreeData"));
		}
		// ---------------------------------------------------------------- battle reports

		static SJ Commander(int level, int xp)
		{
			return SJ.Parse("{\"1\":{\"unit_results\":[{\"unit_id\":1,\"injured\":2,\"survived\":8}],\"exp_gained\":" + xp + ",\"commander_level\":" + level + "}}");
		}

		/// <summary>A raid the player won against the rival, as the game server lists it in the player's state.</summary>
		JsonObject Raid(string id)
		{
			return new JsonObject
			{
				["_id"] = id, ["battle_time"] = global::Servers.State.Now, ["battle_type"] = 0, ["cross_realm"] = false,
				["targets"] = new JsonArray("KEEP"), ["wall_levels"] = new JsonArray(), ["battle_log"] = new JsonArray(),
				["attacker_result"] = new JsonObject { ["user_id"] = _net.UserId, ["viewed"] = false, ["commander_results"] = Commander(2, 50), ["win_status"] = 1, ["player_level"] = 3 },
				["defender_result"] = new JsonObject { ["user_id"] = NetworkFixture.Rival, ["viewed"] = false, ["commander_results"] = new JsonObject(), ["win_status"] = 2, ["player_level"] = 4 },
				["spoils"] = new JsonObject { ["silver_taken"] = 10, ["food_taken"] = 20, ["stone_taken"] = 0, ["wood_taken"] = 0, ["ore_taken"] = 0, ["workers_taken"] = 0,
					["silver_bonus"] = 0, ["food_bonus"] = 0, ["wood_bonus"] = 0, ["ore_bonus"] = 0, ["stone_bonus"] = 0 },
			};
		}

		/// <summary>Battle reports: the synced report is listed as new under the opponent's name; opening it shows
		/// the report and marks it read, so the list shows it read afterwards.</summary>
		[Fact]
		public void BattleReportsAreListedOpenedAndMarkedRead()
		{
			string id = "br" + Guid.NewGuid().ToString("N");
			Player["battle_results"].AsArray().Add(Raid(id));
			var battles = (Belvevik.Kotr.Service.BattleService)Ctx.Services.GetService(KotrContext.ServiceType.BATTLE_SERVICE);
			battles.LoadBattleReports(0, 10);
			Until(() => battles.GetBattleReports().Any(r => r.Id == id), "report loaded");

			var list = Open<ReportsList>(ReportsList.RES_ID);
			BattleReportListItem item = list.GetComponentsInChildren<BattleReportListItem>().Single(i => i.ReportId == id);
			Assert.Equal((string)_net.Servers.State.PlayerById(NetworkFixture.Rival)["kingdom"]["name"], Prefabs.Get<UILabel>(item, "_playerName").text);
			Assert.True(Prefabs.Get<GameObject>(item, "_newMarkerGroup").activeSelf);

			Click(item);
			BattleReportUI report = Shown<BattleReportUI>();
			Assert.Equal(KingdomName, Prefabs.Get<UILabel>(report, "_playerName").text);
			Assert.Equal("viewed", PlayerPrefs.GetString("BR_" + id));

			list.InitUI();
			Assert.False(Prefabs.Get<GameObject>(item, "_newMarkerGroup").activeSelf);
		}
		/// <summary>The login defense report: a battle the player defended, told of by a battle_complete notification
		/// in a sync, is shown in the settlement once its notifications are on; hiding the report acknowledges the
		/// notification on the game server.</summary>
		[Fact]
		public void LoginDefenseReportShowsADefendedBattleAndAcknowledgesItWhenHidden()
		{
			// a new session's notifications: no login report made yet
			var notes = Ctx.Model.NotificationProcessor;
			notes.Enabled = false;
			typeof(Belvevik.Kotr.Utility.NotificationProcessor).GetProperty("LoginReport").SetValue(notes, new Belvevik.Kotr.Model.LoginReportData());
			string id = "br" + Guid.NewGuid().ToString("N");
			JsonObject raid = Raid(id);
			raid["attacker_result"]["user_id"] = NetworkFixture.Rival;
			raid["defender_result"]["user_id"] = _net.UserId;
			Player["battle_results"].AsArray().Add(raid);
			Player["notifications"].AsArray().Add(new JsonObject { ["id"] = "battle_complete", ["message"] = "", ["uuid"] = "n" + id,
				["timestamp"] = global::Servers.State.Now, ["attributes"] = new JsonObject { ["battle_id"] = id } });
			_net.Sync();
			Until(() => notes.LoginReport.Finalized, "login report made");

			Tagged("BackgroundTouch").AddComponent<SettlementTouchCapture>();
			new GameObject("CameraSettlement").AddComponent<Camera>();
			new GameObject("ChatScreen").AddComponent<ObjectivesAndChat>();
			Tagged("UIBackground").AddComponent<UIBackgroundImageController>();
			Tagged("WorldCommanderRow").AddComponent<HudCommandersBar>();
			Tagged("ErrorReporter").AddComponent<ErrorReporter>();
			new GameObject("settlement").AddComponent<SettlementManager>();
			EngineLoop.RunFrames(2);
			// a player past the tutorial; the scene's opening zoom ends and turns notifications on
			var tutorial = ClientSingleton.Instance.TutorialManager;
			bool done = tutorial.TutorialComplete;
			Prefabs.Set(tutorial, "_isComplete", true);
			try
			{
				PanZoom camera = (PanZoom)ClientSingleton.Instance.UIStateManager.SceneComponents["CameraController"];
				camera.SetTargetZoom(camera.GetZoom());
				var screen = Shown<LoginDefenseReportScreen>();
				var list = Prefabs.Get<CommandersAndReportListWidget>(screen, "_commandersReportsWidget");
				Assert.Equal(id, Assert.Single(notes.LoginReport.Reports).Id);
				Assert.True(Prefabs.Get<UILabel>(list, "_defendedAgainstLabel").gameObject.activeSelf);
				Assert.False(Prefabs.Get<UILabel>(list, "_noAttacksLabel").gameObject.activeSelf);

				ClientSingleton.Instance.UIStateManager.HideUI(screen.gameObject);
				Until(() => Player["notifications"].AsArray().All(n => (string)n["uuid"] != "n" + id), "notification acknowledged");
			}
			finally
			{
				Prefabs.Set(tutorial, "_isComplete", done);
			}
		}

		static GameObject Tagged(string tag) { return new GameObject(tag) { tag = tag }; }
		// ---------------------------------------------------------------- tournaments

		/// <summary>Tournaments: the leaderboards' tournament tab lists the running tournament held by the platform
		/// services, shows its description and its results ranked, the player's row among them.</summary>
		[Fact]
		public void TournamentViewShowsTheRunningTournamentAndItsResults()
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			_net.Servers.State.Tournaments["t1"] = SJ.Parse("{\"config_id\":\"t1\",\"name\":\"Spring Cup\",\"source\":\"battle_rating:player\",\"desc\":\"Win battles\",\"desc_long\":\"The most battles won\"," +
				"\"schedule\":{\"announce\":" + (now - 7200) + ",\"start\":" + (now - 3600) + ",\"end\":" + (now + 3600) + ",\"display\":" + (now + 3600) + ",\"delay\":" + (now + 7200) + ",\"next_start\":null}," +
				"\"segments\":[{\"type\":0,\"name\":\"all\",\"values\":[null,null],\"rewards\":[{\"position\":[1,3],\"amount\":50,\"type\":\"premium_currency\"}]}]}").AsObject();
			try
			{
				var screen = Open<LeaderboardsScreen>("LeaderboardsScreen", new LeaderboardsScreen.LeaderboardsScreenArgs { mode = LeaderboardsScreen.CurrentViewMode.TOURNAMENT });
				var view = screen.GetComponentInChildren<TournamentRankingView>();
				Until(() => Prefabs.Get<FixedSizeList<object[]>>(view, "_rankingsData").Count > 0 && !view.RefreshInProgress, "tournament results");
				Assert.Equal("Win battles", Prefabs.Get<UILabel>(Prefabs.Get<TournamentInfoWidget>(view, "_infoWidget"), "_description").text);
				var rows = Prefabs.Get<FixedSizeList<object[]>>(view, "_rankingsData").Select(r => (LeaderboardRowData)r[0]).ToList();
				Assert.Equal(new[] { 1, 2 }, rows.Select(r => r.rankNumber));
				Assert.True(rows.Single(r => r.rowId == _net.UserId).playersRow);
			}
			finally
			{
				_net.Servers.State.Tournaments.Clear();
			}
		}
		// ---------------------------------------------------------------- tutorial

		/// <summary>The tutorial of a new player (stage 0): its overlay opens the welcome page, the window's continue
		/// button moves it on a page and then closes it, showing the skip button (debug builds); skipping tells the
		/// game server, which records every step done, and clears the overlay.</summary>
		[Fact]
		public void TutorialAdvancesThroughTheWelcomeAndIsSkipped()
		{
			Player["kingdom"]["tutorial_stage"] = 0;
			_net.Sync();
			// a new session's tutorial manager, on this context's services
			ClientSingleton client = ClientSingleton.Instance;
			var saved = client.TutorialManager;
			var tutorial = new Belvevik.Kotr.Services.Tutorial.TutorialManager(client.GameConfig);
			tutorial.SetUIStateManager(client.UIStateManager);
			tutorial.SetMetricsManager(client.MetricsManager);
			Prefabs.Set(client, "_tutorialManager", tutorial);
			Prefabs.Set(client.GameConfig, "_isDebug", true);
			TutorialWindow.LastCompletedState = TutorialWindow.TutorialWindowState.TWS_NONE;
			try
			{
				var holder = Prefabs.Make<TutorialHolder>();
				client.SettlementHasBeenLoaded = true;
				var window = Prefabs.Get<TutorialWindow>(holder, "_tutorialWindow");
				Func<TutorialWindow.TutorialWindowState> page = () => Prefabs.Get<TutorialWindow.TutorialWindowState>(window, "_state");
				Until(() => window.gameObject.activeSelf && page() == TutorialWindow.TutorialWindowState.TWS_WELCOME, "welcome shown");

				EngineLoop.RunFrames(1);
				UICamera.Notify(Prefabs.Get<GameObject>(window, "_continueButton"), "OnClick", null);
				Until(() => page() == TutorialWindow.TutorialWindowState.TWS_WELCOME_1, "next page");
				UICamera.Notify(Prefabs.Get<GameObject>(window, "_continueButton"), "OnClick", null);
				GameObject skip = Prefabs.Get<GameObject>(holder, "_skipButton");
				Until(() => !window.gameObject.activeSelf && skip.activeSelf, "cinematic closed, skip shown");

				UICamera.Notify(skip, "OnClick", null);
				Until(() => (int)Player["kingdom"]["tutorial_stage"] == int.MaxValue, "skip sent");
				Assert.True(tutorial.TutorialComplete);
				Assert.False(skip.activeSelf);
			}
			finally
			{
				Prefabs.Set(client, "_tutorialManager", saved);
				Prefabs.Set(client.GameConfig, "_isDebug", false);
			}
		}

		/// <summary>Handlers on one field are told apart by their additional info: one with info, registered behind one
		/// without, leaves the tutorial's blackboard when it is unregistered.</summary>
		[Fact]
		public void TutorialUnregistersAHandlerWithInfoBehindOneWithout()
		{
			var tutorial = new Belvevik.Kotr.Services.Tutorial.TutorialManager(ClientSingleton.Instance.GameConfig);
			var plain = new GameObject("plain").AddComponent<BaseTutorialStateHandler>();
			var flag = new GameObject("flag").AddComponent<BaseTutorialStateHandler>();
			plain.FieldName = flag.FieldName = "tut_district_flag";
			flag.AdditionalInfo = "TIMBER_PRODUCTION";
			tutorial.RegisterTutorialStateHandler(plain, false);
			tutorial.RegisterTutorialStateHandler(flag, false);
			tutorial.UnregisterTutorialStateHandler(flag);
			Assert.Null(tutorial.GetBlackboardInfoFromValues("tut_district_flag", "TIMBER_PRODUCTION"));
		}
	}

	/// <summary>A second chat connection, as another player's client makes it (identify, join channels).</summary>
	sealed class ChatPeer : IDisposable
	{
		readonly ClientWebSocket _socket = new ClientWebSocket();
		readonly string _name;

		public ChatPeer(int port, string name, params string[] channels)
		{
			_name = name;
			_socket.ConnectAsync(new Uri("ws://127.0.0.1:" + port + "/"), Timeout()).GetAwaiter().GetResult();
			Send(new JsonObject { ["call"] = "identify", ["name"] = name });
			Receive();
			foreach (string channel in channels)
			{
				Send(new JsonObject { ["call"] = "join_channel", ["channel"] = channel });
				Receive();
			}
		}

		static CancellationToken Timeout() { return new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token; }

		static string Message(string name, string text)
		{
			return new JsonObject { ["name"] = name, ["msg"] = text, ["crestId"] = name, ["time"] = "" }.ToJsonString();
		}

		public void Say(string channel, string text)
		{
			Send(new JsonObject { ["call"] = "channel_message", ["channel"] = channel, ["message"] = Message(_name, text) });
		}

		public void Whisper(string kingdom, string text)
		{
			Send(new JsonObject { ["call"] = "private_message", ["dest_name"] = kingdom, ["message"] = Message(_name, text) });
		}

		/// <summary>The next chat message relayed on the channel (the client's message JSON).</summary>
		public JsonObject Next(string channel)
		{
			while (true)
			{
				JsonObject cmd = Receive();
				if ((string)cmd["call"] == "channel_message" && (string)cmd["channel"] == channel)
					return SJ.Parse((string)cmd["message"]).AsObject();
			}
		}

		void Send(JsonObject cmd)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(cmd.ToJsonString());
			_socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, Timeout()).GetAwaiter().GetResult();
		}

		/// <summary>Waits for the next frame from the server while the client's engine loop keeps running.</summary>
		JsonObject Receive()
		{
			var buffer = new byte[64 * 1024];
			var text = new StringBuilder();
			var task = System.Threading.Tasks.Task.Run(async () =>
			{
				WebSocketReceiveResult res;
				do
				{
					res = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), Timeout());
					text.Append(Encoding.UTF8.GetString(buffer, 0, res.Count));
				} while (!res.EndOfMessage);
			});
			Assert.True(EngineLoop.RunUntil(() => task.IsCompleted, 10f), "no chat message");
			task.GetAwaiter().GetResult();
			return SJ.Parse(text.ToString()).AsObject();
		}

		public void Dispose()
		{
			try { _socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", Timeout()).GetAwaiter().GetResult(); } catch (Exception) { }
			_socket.Dispose();
		}
	}
}
