using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events.WorldMap;
using Belvevik.Kotr.Services;
using Event = Belvevik.RoboPuppy.Event;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests
{
	/// <summary>
	/// Area D (world map): the map scene's root made through the engine stand-in, tapped and clicked through its
	/// NGUI listeners, through its mediators and KotrContext against the server stand-in (shared NetworkFixture).
	/// </summary>
	[Collection("Engine")]
	public partial class WorldMapScreenTests : IClassFixture<NetworkFixture>, IDisposable
	{
		readonly NetworkFixture _net;
		readonly HashSet<UnityEngine.Object> _before = new HashSet<UnityEngine.Object>(UnityEngine.Resources.FindObjectsOfTypeAll(typeof(GameObject)));

		public WorldMapScreenTests(NetworkFixture net)
		{
			_net = net;
			EngineLoop.ResourceLoader = Load;
			Prefabs.Scene("ngui_atlases", "sfx");
			// Each test starts with the first commander home with troops, and no battles or held tiles.
			_net.Servers.State.Battles.Clear();
			_net.Servers.State.HeldTiles.Clear();
			_net.Servers.State.MapTiles.Clear();
			JsonObject commander = Player["military"]["commanders"][0].AsObject();
			commander["state"] = 0;
			commander["deployment_data"] = null;
			commander["army"]["troops"] = System.Text.Json.Nodes.JsonNode.Parse("[{\"unit_id\":1,\"count\":10,\"injured_count\":0,\"equipment\":[]}]");
			JsonObject rival = _net.Servers.State.PlayerById(NetworkFixture.Rival)["kingdom"].AsObject();
			rival["level"] = 1;
			rival["shield_expiry"] = "2000-01-01T00:00:00";
			rival["alliance"] = null;
			_net.Sync();
			FreshInfo(NetworkFixture.Rival);
		}

		/// <summary>Fetches the kingdom's info afresh, so the map's next look-up reads the server's state.</summary>
		void FreshInfo(string user)
		{
			var infos = (IInfoService<Belvevik.Kotr.Model.KingdomInfo.KingdomInfo>)_net.Context.Services.GetService(KotrContext.ServiceType.KINGDOM_INFO_SERVICE);
			object got = null;
			infos.Request(user, (id, info) => got = info, true);
			_net.Wait(() => got);
		}

		static WorldMapScreenTests()
		{
			Prefabs.Widgets["_scoutingPrefabInstantiator"] = typeof(ScoutingPrefabHolder);
			Prefabs.Widgets["_commanderSelectionWidget"] = typeof(CommanderSelection);
			Prefabs.Widgets["_strongVsPrefab"] = typeof(StrongVsWidget);
			Prefabs.Widgets["_belvevikContainerHolder"] = typeof(DigitWidgetContainer);
		}

		/// <summary>Prefabs loaded under another name than their component's.</summary>
		static readonly Dictionary<string, Type> Named = new Dictionary<string, Type> { { "MapMarker", typeof(UIPathMarker) }, { "PremiumbuttonWidget", typeof(PremiumButton) } };

		static readonly HashSet<GameObject> Dressed = new HashSet<GameObject>();

		/// <summary>The prefabs as the scenes hold them: the parts a prefab carries beside its screen, its lists filled.</summary>
		static UnityEngine.Object Load(string path, Type type)
		{
			GameObject prefab = Prefabs.Load(Named.TryGetValue(path, out Type named) ? named.Name : path, type) as GameObject;
			if (prefab != null && Dressed.Add(prefab))
			{
				if (prefab.GetComponent<UIPathMarker>() != null) prefab.AddComponent<BoxCollider>();
				if (prefab.GetComponent<WorldMapPulloutPanel>() is WorldMapPulloutPanel pullout) Prefabs.Set(pullout, "_moveClickSoundName", "sfx/move");
				if (prefab.GetComponent<RemoteKingdomRadialMenu>() != null) prefab.AddComponent<RemoteKingdomRadialFooter>();
				if (prefab.GetComponent<WorldMapRadialMenu>() is WorldMapRadialMenu radial)
				{
					radial._centerIcon.gameObject.AddComponent<SigilSpriteController>();
					prefab.AddComponent<BoxCollider>();
					radial._appearClipName = radial._dismissClipName = "sfx/radial";
				}
				if (prefab.GetComponent<SendPVEAttackScreen>() != null || prefab.GetComponent<SendTileAttackScreen>() != null || prefab.GetComponent<ShrineAttackScreen>() != null)
					prefab.AddComponent<TweenScale>();
				if (prefab.GetComponent<AttackPlayerScreen>() is AttackPlayerScreen attack)
				{
					Fill<PrefabInstantiator>(attack, "_scoutReportInstantiators", 5, typeof(DistrictScoutInfo));
					Fill<UIEventListener>(attack, "_districtColliders", 5);
					Fill<UISprite>(attack, "_hoverGlowSprites", 5);
					Fill<DistrictPad>(attack, "_districtPads", 5);
				}
			}
			return prefab;
		}

		/// <summary>Fills the owner's list with new children carrying T (instantiators of the widget given).</summary>
		static void Fill<T>(Component owner, string field, int count, Type widget = null) where T : Component
		{
			List<T> list = Prefabs.Get<List<T>>(owner, field);
			for (int i = 0; i < count; i++)
			{
				GameObject go = new GameObject(field + i);
				go.transform.parent = owner.transform;
				T item = go.AddComponent<T>();
				if (widget != null) Prefabs.Set(item, "_prefabToInstantiate", Load(widget.Name, typeof(GameObject)));
				list.Add(item);
			}
		}

		public void Dispose()
		{
			foreach (GameObject go in UnityEngine.Resources.FindObjectsOfTypeAll(typeof(GameObject)))
				if (!_before.Contains(go) && go.transform.parent == null && go.GetComponent<ClientSingleton>() == null && go.name != "prefabs" && !go.name.EndsWith("Anchor"))
					UnityEngine.Object.DestroyImmediate(go);
		}

		JsonObject Player { get { return _net.Servers.State.PlayerById(_net.UserId); } }

		void Reply(string type) { _net.Await<Event>(type, () => { }); }

		static T Find<T>() where T : Component
		{
			Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null), "no " + typeof(T).Name);
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		/// <summary>A tap on the tile, as the touch capture reports it to the map.</summary>
		static void Tap(WorldMapManager map, JsonObject at) { map.SelectTile(new MapPoint((int)at["x"], (int)at["y"])); }

		JsonObject Location(string user) { return _net.Servers.State.PlayerById(user)["kingdom"]["location"].AsObject(); }

		/// <summary>What the loading scene did before the map opens: the home realm's static grid and its live grid.</summary>
		void LoadGrid()
		{
			var world = (IWorldMapService)_net.Context.Services.GetService(KotrContext.ServiceType.WORLDMAP_SERVICE);
			_net.Await<Event>("GET_STATIC_GRID_RESPONSE", world.RequestOurStaticGrid);
			_net.Await<Event>("GET_GRID_RESPONSE", new GetGridEvent(world.GetMapController().RegionToChunks(world.GetOurRegion())));
		}

		static void Click(Component button) { UICamera.Notify(button.gameObject, "OnClick", null); }

		/// <summary>The map scene (with the screens cache its load sets up), run until its grid has come and every kingdom
		/// on it has its name.</summary>
		WorldMapManager OpenMap()
		{
			((Belvevik.StateManager.Manager.UIStateManager)ClientSingleton.Instance.UIStateManager).SetupSceneCache();
			LoadGrid();
			GameObject row = new GameObject("WorldCommanderRow") { tag = "WorldCommanderRow" };
			row.SetActive(false);
			HudCommandersBar bar = row.AddComponent<HudCommandersBar>();
			Prefabs.Set(bar, "_statusButtonPrefab", Load("HUDCommanderStatusButton", typeof(GameObject)));
			Prefabs.Set(bar, "_commanderActionTabPrefab", null);
			row.SetActive(true);
			GameObject scene = new GameObject("worldmap");
			scene.SetActive(false);
			WorldMapManager map = scene.AddComponent<WorldMapManager>();
			map._fontMaterial = map._lineMaterial = map._influenceMaterial = map._particleAdditiveMaterial = new Material(Shader.Find("map"));
			scene.SetActive(true);
			Assert.True(EngineLoop.RunUntil(() => map.TileManager != null && map.TileManager.Ready && KingdomAt(map, Location(NetworkFixture.Rival))?.KingdomInfo != null));
			return map;
		}

		static DigitKingdomTile KingdomAt(WorldMapManager map, JsonObject at)
		{
			UITileChunk chunk = map.TileManager.GetChunk((int)at["x"], (int)at["y"]);
			return chunk?.GetTile(new MapPoint((int)at["x"], (int)at["y"])) as DigitKingdomTile;
		}

		/// <summary>The map opens on our kingdom and shows each kingdom of the realm at its place with its name.</summary>
		[Fact]
		public void WorldMap_LoadsTheGridAroundTheKingdomAndShowsItsKingdoms()
		{
			WorldMapManager map = OpenMap();

			Assert.Equal(new MapPoint((int)Location(_net.UserId)["x"], (int)Location(_net.UserId)["y"]), map.MyLocationPoint);
			Assert.Equal("Northwind", KingdomAt(map, Location(_net.UserId)).KingdomInfo.Name);
			Assert.Equal("New Kingdom", KingdomAt(map, Location(NetworkFixture.Rival)).KingdomInfo.Name);
		}
	
		/// <summary>Coordinates typed into the go-to panel pan the map to that tile of the realm; the panel then reads
		/// the coordinates under the view.</summary>
		[Fact]
		public void GoToTile_PansTheMapToTheTypedCoordinates()
		{
			WorldMapManager map = OpenMap();
			GoToTilePanel panel = Prefabs.Make<GoToTilePanel>();
			EngineLoop.RunFrame();
			Prefabs.Get<UIInput>(panel, "_rTargetTile").text = "0";
			Prefabs.Get<UIInput>(panel, "_xTargetTile").text = "20";
			Prefabs.Get<UIInput>(panel, "_yTargetTile").text = "30";
			Click(Prefabs.Get<UIImageButton>(panel, "_goButton"));
			EngineLoop.RunSeconds(3);

			Assert.Equal(new MapPoint(20, 30), MapTouchCapture.WorldToTile(map.GetZoomCorrectedPanPosition()));
			Assert.Equal(("20", "30"), (Prefabs.Get<UIInput>(panel, "_xTargetTile").text, Prefabs.Get<UIInput>(panel, "_yTargetTile").text));
		}
	
		/// <summary>Taps the kingdom (the rival's unless named) and picks the segment of its menu (1 attack, 2 scout), which
		/// opens the attack screen.</summary>
		AttackPlayerScreen OpenAttackScreen(WorldMapManager map, int segment, string target = NetworkFixture.Rival)
		{
			Tap(map, Location(target));
			RemoteKingdomRadialMenu menu = Find<RemoteKingdomRadialMenu>();
			EngineLoop.RunSeconds(1);
			Click(menu.GetComponentsInChildren<RadialSegment>()[segment]);
			AttackPlayerScreen screen = Find<AttackPlayerScreen>();
			EngineLoop.RunSeconds(2);
			return screen;
		}

		/// <summary>Attacking a kingdom: its menu opens the attack screen, the district picked is attacked with the
		/// first commander, and the army's path to it shows on the map.</summary>
		[Fact]
		public void AttackKingdom_SendsTheCommanderAndShowsItsPath()
		{
			WorldMapManager map = OpenMap();
			AttackPlayerScreen screen = OpenAttackScreen(map, 1);
			Click(Prefabs.Get<List<UIEventListener>>(screen, "_districtColliders")[0]);
			Click(Prefabs.Get<UIEventListener>(screen, "_attackButton"));
			Reply("CREATE_BATTLE_RESPONSE");

			JsonObject battle = _net.Servers.State.Battles.Single();
			Assert.Equal((NetworkFixture.Rival, "5:5"), ((string)battle["defender_id"], global::Servers.State.PathEnd(battle["attacker_path"])));
			_net.Sync();
			Assert.True(EngineLoop.RunUntil(() => map.PathManager.GetPath("1_TRAVELLING")?.GetMarker() != null, 5));
			Assert.Equal(UIPath.PathType.Travelling, map.PathManager.GetPath("1_TRAVELLING").PathDisplayType);
		}
	
		/// <summary>Scouting a kingdom from its menu: the report that comes back shows what each district holds. The
		/// screen closed and opened again for another kingdom (the state manager hands back the same screen) scouts that
		/// one.</summary>
		[Fact]
		public void ScoutKingdom_ShowsTheReportOfWhatItHolds()
		{
			_net.Servers.State.PlayerById(NetworkFixture.Rival)["resources"]["ore"] = 432;
			JsonObject other = _net.Servers.State.PlayerById("other", true);
			(other["resources"]["ore"], other["kingdom"]["level"], other["kingdom"]["shield_expiry"]) = (77, 1, "2000-01-01T00:00:00");
			WorldMapManager map = OpenMap();
			Assert.True(EngineLoop.RunUntil(() => KingdomAt(map, Location("other"))?.KingdomInfo != null));
			AttackPlayerScreen screen = OpenAttackScreen(map, 2);
			Assert.Equal("432", Scout(screen));

			Click(Prefabs.Get<UIEventListener>(screen, "_closeButton"));
			EngineLoop.RunSeconds(1);
			Assert.Same(screen, OpenAttackScreen(map, 2, "other"));
			Assert.Equal("77", Scout(screen));
		}

		/// <summary>A scout report on another kingdom that comes back while the screen is open on this one leaves the
		/// screen as it was.</summary>
		[Fact]
		public void ScoutKingdom_LeavesTheScreenAsItWasForAReportOnAnotherKingdom()
		{
			JsonObject other = _net.Servers.State.PlayerById("other", true);
			(other["resources"]["ore"], other["kingdom"]["level"], other["kingdom"]["shield_expiry"]) = (77, 1, "2000-01-01T00:00:00");
			AttackPlayerScreen screen = OpenAttackScreen(OpenMap(), 2);
			UILabel ore = Prefabs.Get<UILabel>(Prefabs.Get<List<DistrictScoutInfo>>(screen, "_scoutReports")[0], "_resourceCount");
			string shown = ore.text;
			var scouting = (IScoutingService)_net.Context.Services.GetService(KotrContext.ServiceType.SCOUTING_SERVICE);
			_net.Await<Event>("SEND_SCOUT_RESPONSE", () => scouting.SendScout("other"));
			EngineLoop.RunFrame();
			Assert.Equal(shown, ore.text);
		}

		/// <summary>Sends a scout once the button takes clicks (the target's scout cost has come back); gives the ore the
		/// report shows.</summary>
		string Scout(AttackPlayerScreen screen)
		{
			UINetworkImageButton send = Prefabs.Get<ScoutingPrefabHolder>(screen, "_scoutingPrefab").SendScoutButton;
			Assert.True(EngineLoop.RunUntil(() => send.GetComponent<Collider>().enabled && Prefabs.Get<bool>(screen, "_canAffordToScout")));
			Click(send);
			Reply("SEND_SCOUT_RESPONSE");
			EngineLoop.RunFrame();
			return Prefabs.Get<UILabel>(Prefabs.Get<List<DistrictScoutInfo>>(screen, "_scoutReports")[0], "_resourceCount").text;
		}
	
		/// <summary>A kingdom's attack on ours shows on the map as an incoming path, marked detected once within the
		/// warning time the server gives for our watch tower; its marker's info panel (MapPlayerInfo) shows the attacker
		/// and its alliance.</summary>
		[Fact]
		public void WatchTower_ShowsTheIncomingAttack()
		{
			_net.Servers.State.Battles.Add(new JsonObject
			{
				["_id"] = "raid", ["attacker_id"] = NetworkFixture.Rival, ["defender_id"] = _net.UserId, ["battle_type"] = 0, ["created"] = global::Servers.State.Now,
				["attacker_travel_duration"] = 60, ["defender_warning_delta"] = 60, ["attacking_commanders"] = new JsonArray(1),
				["attacker_path"] = System.Text.Json.Nodes.JsonNode.Parse("{\"points\":[{\"x\":5,\"y\":5},{\"x\":6,\"y\":5},{\"x\":7,\"y\":5},{\"x\":8,\"y\":5}]}")
			});
			_net.Servers.State.Alliances["wolves"] = new JsonObject { ["name"] = "Wolves", ["sigil"] = null, ["members"] = new JsonArray(NetworkFixture.Rival),
				["pending_members"] = new JsonArray(), ["shrines"] = new JsonArray() };
			_net.Servers.State.PlayerById(NetworkFixture.Rival)["kingdom"]["alliance"] = "wolves";
			FreshInfo(NetworkFixture.Rival);
			WorldMapManager map = OpenMap();

			Assert.True(EngineLoop.RunUntil(() => map.PathManager.GetPath("raid")?.GetMarker() != null, 5));
			Assert.Equal(UIPath.PathType.IncomingDetected, map.PathManager.GetPath("raid").PathDisplayType);

			// Its marker tapped, the info panel shows the marching kingdom.
			map.PathManager.ShowInfo(map.PathManager.GetPath("raid").GetMarker().gameObject);
			MapPlayerInfo info = Find<MapPlayerInfo>();
			Assert.True(EngineLoop.RunUntil(() => Prefabs.Get<UILabel>(info, "_playerName").text == "New Kingdom", 5));
			Assert.Equal("Wolves", Prefabs.Get<UILabel>(info, "_allianceName").text);
		}
	
		/// <summary>Moving the kingdom from the map's pull-out panel: in moving mode an occupied tile and a camp's tile
		/// are refused, an empty one is confirmed with gold, and the kingdom shows at its new place.</summary>
		[Fact]
		public void MoveKingdom_RelocatesItToTheTappedTile()
		{
			Player["resources"]["premium_currency"] = 10;
			Player["pve_targets"]["targets"] = System.Text.Json.Nodes.JsonNode.Parse("[{\"id\":\"camp\",\"position\":{\"x\":10,\"y\":7},\"level\":1,\"resource_type\":\"ORE\"}]");
			_net.Sync();
			PlayerPrefs.SetInt(string.Format(SettingsPanel.GOLD_CONFIRM_PLAYER_PREF_KEY, _net.UserId), 0);
			WorldMapManager map = OpenMap();
			var states = ClientSingleton.Instance.UIStateManager;
			GameObject go = states.InstantiateUI("WorldMapPulloutPanel");
			states.ShowUI(go);
			EngineLoop.RunSeconds(1);
			WorldMapPulloutPanel panel = go.GetComponent<WorldMapPulloutPanel>();
			Click(Prefabs.Get<UIEventListener>(panel, "_showMoveKingdomListener"));
			Tap(map, Location(NetworkFixture.Rival));
			Assert.False(panel.ConfirmActive);
			map.SelectTile(new MapPoint(10, 7));
			Assert.False(panel.ConfirmActive);
			map.SelectTile(new MapPoint(12, 12));
			Assert.True(panel.ConfirmActive);
			Click(Prefabs.Get<UIEventListener>(Prefabs.Get<PremiumButton>(panel, "_moveKingdomGold"), "_eventListener"));
			Reply("RELOCATE_KINGDOM_TILE_RESPONSE");
			_net.Sync();

			Assert.Equal("{\"x\":12,\"y\":12}", Location(_net.UserId).ToJsonString());
			Assert.True(EngineLoop.RunUntil(() => KingdomAt(map, Location(_net.UserId))?.UserID == _net.UserId));
			Assert.Equal(WorldMapManager.MapMode.Normal, map.Mode);
		}

		/// <summary>The kingdom menu's attack refuses a shielded kingdom and one outside our level band with the reason,
		/// and opens no attack screen.</summary>
		[Theory]
		[InlineData("shield_expiry", "\"2100-01-01T00:00:00\"", "map_shieled")]
		[InlineData("level", "20", "map_level_out_of_range")]
		public void AttackKingdom_RefusesAShieldedOrOutOfBandTarget(string field, string value, string reason)
		{
			_net.Servers.State.PlayerById(NetworkFixture.Rival)["kingdom"][field] = System.Text.Json.Nodes.JsonNode.Parse(value);
			FreshInfo(NetworkFixture.Rival);
			WorldMapManager map = OpenMap();
			Tap(map, Location(NetworkFixture.Rival));
			RemoteKingdomRadialMenu menu = Find<RemoteKingdomRadialMenu>();
			EngineLoop.RunSeconds(1);
			Click(menu.GetComponentsInChildren<RadialSegment>()[1]);
			EngineLoop.RunSeconds(1);

			Assert.Null(UnityEngine.Object.FindObjectOfType<AttackPlayerScreen>());
			Assert.Equal(reason, ClientSingleton.Instance.UIStateManager.GetFromStack("Alert").GetComponent<Alert>().BodyText);
		}
	}
}
