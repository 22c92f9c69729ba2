using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Services;
using UnityEngine;
using Xunit;
using SJ = System.Text.Json.Nodes.JsonNode;

namespace Belvevik.Tests
{
	/// <summary>
	/// Area C (military) of the game client: its screens made on GameObjects through the engine stand-in,
	/// clicked through their NGUI listeners, through their mediators and KotrContext against the server
	/// stand-in signed in through the shared NetworkFixture.
	/// </summary>
	[Collection("Engine")]
	public partial class MilitaryScreenTests : IClassFixture<NetworkFixture>, IDisposable
	{
		readonly NetworkFixture _net;
		readonly HashSet<UnityEngine.Object> _before = new HashSet<UnityEngine.Object>(UnityEngine.Resources.FindObjectsOfTypeAll(typeof(GameObject)));

		// The server stand-in's static model is one per process: the specs below are put back after each test.
		static readonly SJ Race = global::Servers.State.StaticModel["race_specs"]["TRINITY"].DeepClone();
		static readonly SJ Keep = global::Servers.State.StaticModel["district_specs"]["KEEP"].DeepClone();

		public MilitaryScreenTests(NetworkFixture net)
		{
			_net = net;
			EngineLoop.ResourceLoader = Prefabs.Load;
			Prefabs.Scene("ngui_atlases", "sfx", "commanderImages");
			JsonObject race = global::Servers.State.StaticModel["race_specs"]["TRINITY"].AsObject();
			{
				race["military"]["unit_specs"] = SJ.Parse("[{\"id\":1,\"type\":0,\"range_weighting\":1,\"cavalry_weighting\":1,\"infantry_weighting\":1," +
					"\"monster_weighting\":1,\"monster_hunter_weighting\":1,\"attack\":5,\"hit_points\":10,\"wood_cost\":1,\"silver_cost\":1,\"ore_cost\":0," +
					"\"food_cost\":1,\"build_points\":10,\"speed\":1,\"carrying_capacity\":5,\"army_points\":1,\"equipment_points\":1," +
					"\"str_inf\":1,\"str_ran\":1,\"str_cav\":1,\"str_mon\":1}]");
				race["military"]["unit_specs"].AsArray().Add(SJ.Parse(race["military"]["unit_specs"][0].ToJsonString().Replace("\"id\":1,", "\"id\":2,")));
				race["military"]["equipment"] = SJ.Parse("[{\"id\":11,\"type\":1,\"attack_mod\":2,\"hit_points_mod\":0,\"speed_mod\":0,\"carry_mod\":0," +
					"\"equipment_points\":1,\"silver_cost\":10,\"research_time\":60,\"unit_id\":1,\"prereq_id\":0},{\"id\":12,\"type\":1,\"attack_mod\":4,\"hit_points_mod\":0," +
					"\"speed_mod\":0,\"carry_mod\":0,\"equipment_points\":1,\"silver_cost\":20,\"research_time\":60,\"unit_id\":1,\"prereq_id\":11}]");
				race["commanders"] = SJ.Parse("[{\"id\":1,\"cost\":0,\"level\":1,\"troop_bonuses\":[]},{\"id\":2,\"cost\":100,\"level\":1,\"troop_bonuses\":[]}]");
				JsonObject keep = global::Servers.State.StaticModel["district_specs"]["KEEP"].AsObject();
				keep["upgrade_dag"] = SJ.Parse("{\"KEEP_1\":null,\"KEEP_2\":\"KEEP_1\",\"KEEP_3\":\"KEEP_2\"}");
				keep["upgrades"] = SJ.Parse("{\"KEEP_1\":{\"id\":1,\"duration\":60,\"wood_cost\":10,\"ore_cost\":0,\"stone_cost\":0,\"silver_cost\":0,\"description\":\"\",\"mods\":[],\"abilities\":[]}," +
					"\"KEEP_2\":{\"id\":2,\"duration\":60,\"wood_cost\":10,\"ore_cost\":0,\"stone_cost\":0,\"silver_cost\":0,\"description\":\"\",\"mods\":[],\"abilities\":[\"UNIT_1\"]}," +
					"\"KEEP_3\":{\"id\":3,\"duration\":60,\"wood_cost\":10,\"ore_cost\":0,\"stone_cost\":0,\"silver_cost\":0,\"description\":\"\",\"mods\":[],\"abilities\":[]}}");
				// Eight levels, each unlocking one more troop slot (the troop grid shows eight); each lists the troops it
				// commands: unit 1 from level 1, unit 2 from level 2.
				race["commander_levels"] = new JsonArray(Enumerable.Range(1, 8).Select(l => SJ.Parse("{\"id\":" + l + ",\"slots\":" + l + ",\"army_points\":" + 40 * l +
					",\"required_xp\":" + 100 * (l - 1) + ",\"troop_restrictions\":[" + (l == 1 ? "1" : "1,2") + "]}")).ToArray());
			}
			_net.Servers.State.Players.Remove(_net.UserId); // each test starts from a new kingdom
			_net.Await<ResponseEvent>("STATIC_SYNC_RESPONSE", new StaticSyncEvent());
			_net.Sync();
		}

		/// <summary>Hides the screens the test showed and drops the objects it made, and the scene components among them
		/// (the singleton and the prefabs stay).</summary>
		public void Dispose()
		{
			var states = ClientSingleton.Instance.UIStateManager;
			foreach (string id in states.GetStackPanelIds().ToList())
				if (states.GetFromStack(id) is GameObject shown && !_before.Contains(shown)) states.HideUI(shown);
			EngineLoop.RunSeconds(1);
			foreach (GameObject go in UnityEngine.Resources.FindObjectsOfTypeAll(typeof(GameObject)))
				if (!_before.Contains(go) && go.transform.parent == null && go.GetComponent<ClientSingleton>() == null && go.name != "prefabs" && !go.name.EndsWith("Anchor"))
					UnityEngine.Object.DestroyImmediate(go);
			foreach (var scene in states.SceneComponents.Where(kv => kv.Value == null).ToList())
				states.SceneComponents.Remove(scene.Key);
			global::Servers.State.StaticModel["race_specs"]["TRINITY"] = Race.DeepClone();
			global::Servers.State.StaticModel["district_specs"]["KEEP"] = Keep.DeepClone();
		}

		JsonObject Player { get { return _net.Servers.State.PlayerById(_net.UserId); } }

		static void Click(Component button) { UICamera.Notify(button.gameObject, "OnClick", null); }

		/// <summary>Types the text into the emptied input and submits it.</summary>
		static void Type(UIInput input, string text)
		{
			input.text = "";
			UICamera.Notify(input.gameObject, "OnInput", text + "\n");
		}

		/// <summary>Runs frames until the server's reply to what was just clicked has come back.</summary>
		void Reply(string type) { _net.Await<Belvevik.RoboPuppy.Event>(type, () => { }); }

		/// <summary>Disbanding from the troop list: the popup it opens sends the count typed in and closes, and the
		/// list shows the reserve left once the screen shows again.</summary>
		[Fact]
		public void DisbandTroops()
		{
			Player["military"]["troop_pool"]["1"]["count"] = 50;
			_net.Sync();
			TroopAssignmentPanel panel = Prefabs.Make<TroopAssignmentPanel>();
			Prefabs.Get<Transform>(Prefabs.Get<TroopInfoGrid>(panel, "_troopGrid"), "_buttonHolder").gameObject.AddComponent<UIGrid>();
			panel.InitWidgetMediator();
			TroopInfoGridElement row = panel.GetComponentInChildren<TroopInfoGridElement>();
			Assert.Equal("50", Prefabs.Get<UILabel>(row, "_reserveLabel").text);

			Click(Prefabs.Get<UIImageButton>(row, "_disbandButton"));
			EngineLoop.RunSeconds(1);
			DisbandTroopPopup popup = UnityEngine.Object.FindObjectOfType<DisbandTroopPopup>();
			Type(Prefabs.Get<UIInput>(Prefabs.Get<NumberInput>(popup, "_numberInput"), "_input"), "20");
			Click(Prefabs.Get<UINetworkImageButton>(popup, "_disbandButton"));
			Reply("DISBAND_MILITARY_UNITS_RESPONSE");
			_net.Sync();
			EngineLoop.RunSeconds(1);

			Assert.False(popup != null && popup.gameObject.activeInHierarchy);
			panel.DestroyWidgetMediator();
			panel.InitWidgetMediator();
			Assert.Equal("30", Prefabs.Get<UILabel>(row, "_reserveLabel").text);
		}
	}

	public partial class MilitaryScreenTests
	{
		/// <summary>A disband the server refuses (a unit the player does not hold) leaves the popup open to retry.</summary>
		[Fact]
		public void DisbandRefused_KeepsThePopupOpen()
		{
			var states = ClientSingleton.Instance.UIStateManager;
			GameObject go = states.InstantiateUI("DisbandTroopPopup", 9);
			states.ShowUI(go);
			EngineLoop.RunSeconds(1);
			Click(Prefabs.Get<UINetworkImageButton>(go.GetComponent<DisbandTroopPopup>(), "_disbandButton"));
			Reply("DISBAND_MILITARY_UNITS_RESPONSE");
			EngineLoop.RunSeconds(1);

			Assert.True(go.activeInHierarchy);
		}

		/// <summary>Recruiting from a troop's column queues the amount chosen with the keep's recruiter; with the only
		/// recruiter busy the column then offers the queues instead.</summary>
		[Fact]
		public void RecruitTroops()
		{
			RecruitPanel panel = Prefabs.Make<RecruitPanel>();
			panel.InitWidgetMediator();
			RecruitColumn column = panel.GetComponentsInChildren<RecruitColumn>().Single(c => c.UnitId == 1);
			var state = Prefabs.Get<Belvevik.Kotr.View.Shared.Mil2.TroopStateButton>(column, "_troopStateButton");
			Assert.Equal(Belvevik.Kotr.View.Shared.Mil2.TroopStateButton.Mode.RECRUIT, state.TroopMode);

			EngineLoop.RunFrame();
			Type(Prefabs.Get<UIInput>(Prefabs.Get<NumberInput>(column, "_numberInput"), "_input"), "4");
			Click(state.GetRecruitWidget().GetButton());
			Reply("s_t_rec");

			Assert.Equal(4, (int)Player["pending_tasks"].AsObject().Single().Value["item_count"]);
			Assert.Equal(Belvevik.Kotr.View.Shared.Mil2.TroopStateButton.Mode.QUEUE_FULL, state.TroopMode);
		}

		/// <summary>The recruit panel opens on the static model as shipped (kept in Race and Keep before any test changed it):
		/// the keep has a first upgrade, and the first commander level commands unit 1.</summary>
		[Fact]
		public void RecruitPanelOpensOnTheShippedModel()
		{
			global::Servers.State.StaticModel["race_specs"]["TRINITY"] = Race.DeepClone();
			global::Servers.State.StaticModel["district_specs"]["KEEP"] = Keep.DeepClone();
			_net.Await<ResponseEvent>("STATIC_SYNC_RESPONSE", new StaticSyncEvent());
			RecruitPanel panel = Prefabs.Make<RecruitPanel>();
			panel.InitWidgetMediator();
			var state = Prefabs.Get<Belvevik.Kotr.View.Shared.Mil2.TroopStateButton>(panel.GetComponentsInChildren<RecruitColumn>().Single(c => c.UnitId == 1), "_troopStateButton");
			Assert.Equal(Belvevik.Kotr.View.Shared.Mil2.TroopStateButton.Mode.RECRUIT, state.TroopMode);
		}
	}

	/// <summary>
	/// The prefabs a scene's screens load by name (Resources.Load, asset bundles): a GameObject carrying the
	/// component of that name, kept under an inactive root so it does not wake. A PrefabInstantiator inside
	/// it gets the prefab of the widget its owner instantiates through it (by "Owner._field" or field name).
	/// </summary>
	static class Prefabs
	{
		public static readonly Dictionary<string, Type> Widgets = new Dictionary<string, Type>
		{
			{ "_troopStats", typeof(StatsInfo) }, { "_strongVsWidget", typeof(StrongVsWidget) }, { "_titleWidget", typeof(NameInfoWidget) },
			{ "_troopButton", typeof(Belvevik.Kotr.View.Shared.Mil2.TroopStateButton) }, { "_numberInputWidget", typeof(NumberInput) },
			{ "_costWidget", typeof(ResourcesWidget) }, { "_recruitRequiresCommanderWidget", typeof(RequiresCommanderLevelWidget) },
			{ "_assignReserveHolder", typeof(TroopAssignReserveWidget) }, { "_assignRequiresCommanderHolder", typeof(RequiresCommanderLevelWidget) },
			{ "_recruitHolder", typeof(Belvevik.Kotr.View.Shared.Mil2.TimeButton) }, { "_cantAffordHolder", typeof(BuyResourcesButton) },
			{ "_requiresBuildingHolder", typeof(RecruitLockedRequirement) }, { "_viewQueuesHolder", typeof(ViewQueuesButton) },
		};

		/// <summary>Prefabs whose name is not their component's: the components they carry.</summary>
		public static readonly Dictionary<string, Type[]> Named = new Dictionary<string, Type[]>
		{
			{ "DividerWidget", new[] { typeof(Divider) } }, { "PremiumbuttonWidget", new[] { typeof(PremiumButton) } },
			{ "PremiumButtonWidget", new[] { typeof(PremiumButton) } }, { "CommanderStats", new[] { typeof(CommanderStatsWidget) } },
			{ "CommanderStatusButton", new[] { typeof(StatusButton), typeof(CommanderStateView), typeof(CommanderBottom) } }, { "SmallTroopStatusButton", new[] { typeof(StatusButton) } },
			{ "BuyCommanderWidget", new[] { typeof(BuyCommanderWidget), typeof(UIPanel) } },
		};

		/// <summary>What a prefab of this component holds beyond its references (list entries, fonts).</summary>
		public static readonly Dictionary<Type, Action<Component>> Dress = new Dictionary<Type, Action<Component>>();

		static GameObject _root;
		static readonly Dictionary<string, GameObject> Made = new Dictionary<string, GameObject>();

		/// <summary>The scene's UI anchors (found by tag) and the asset bundles the client loads art from (they hold
		/// nothing: loads come back here).</summary>
		public static void Scene(params string[] names)
		{
			foreach (string tag in new[] { "CenterAnchor", "TopLeftAnchor" })
				if (GameObject.FindGameObjectWithTag(tag) == null)
					UnityEngine.Object.DontDestroyOnLoad(new GameObject(tag) { tag = tag });
			AssetBundleManager assets = ClientSingleton.Instance.AssetBundleManager;
			var held = (System.Collections.IDictionary)typeof(AssetBundleManager).GetField("_dynamicAssets", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(assets);
			foreach (string name in names)
				if (!held.Contains(name)) assets.PushAssetBundle(name, new AssetBundle());
		}

		public static UnityEngine.Object Load(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (Made.TryGetValue(path, out GameObject made) && made != null) return made; // (EngineLoop.Reset destroys them)
			if (type == typeof(Texture2D)) return new Texture2D(256, 256);
			Type[] named = Named.TryGetValue(name, out Type[] n) ? n : new Type[0];
			Type component = named.Length > 0 ? named[0] : name.Contains("atlas") ? typeof(UIAtlas) : name.StartsWith("radialSegment_") ? typeof(RadialSegment) : typeof(SettlementManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == name);
			if (component == null || !typeof(Component).IsAssignableFrom(component)) return null;
			GameObject prefab = Prefab(component, name, named.Skip(1).ToArray());
			Made[path] = prefab;
			return prefab;
		}

		static GameObject Prefab(Type component, string name, params Type[] more)
		{
			if (_root == null)
			{
				_root = new GameObject("prefabs");
				_root.SetActive(false);
				UnityEngine.Object.DontDestroyOnLoad(_root);
			}
			GameObject prefab = new GameObject(name);
			prefab.transform.parent = _root.transform;
			Component c = prefab.AddComponent(component);
			foreach (Type t in more) prefab.AddComponent(t);
			if (Dress.TryGetValue(component, out Action<Component> dress)) dress(c);
			if (c is Belvevik.StateManager.API.IUIManaged) prefab.AddComponent<Belvevik.StateManager.Client.UIController>();
			if (c is IDigitScrollWidget) prefab.AddComponent<DigitWidgetContainerBounds>().Extents = new Rect(0, 0, 500, 500);
			if (c is UIAtlas atlas)
				atlas.spriteMaterial = new Material(Shader.Find("atlas")) { mainTexture = new Texture2D(256, 256) };
			Wire(prefab);
			return prefab;
		}

		/// <summary>Gives each PrefabInstantiator below the prefab of the widget its owner's field names.</summary>
		static void Wire(GameObject go)
		{
			foreach (Component button in go.GetComponentsInChildren<UIImageButton>(true).Concat<Component>(go.GetComponentsInChildren<UINetworkImageButton>(true)))
			{
				if (button.GetComponent<UIEventListener>() == null) button.gameObject.AddComponent<UIEventListener>();
				if (button.GetComponent<Collider>() == null) button.gameObject.AddComponent<BoxCollider>();
			}
			foreach (UITexture texture in go.GetComponentsInChildren<UITexture>(true))
				if (texture.material == null) texture.material = new Material(Shader.Find("texture"));
			foreach (DigitScrollList list in go.GetComponentsInChildren<DigitScrollList>(true))
			{
				GameObject container = Get<DigitWidgetContainer>(list, "_digitContainer").gameObject;
				if (container.GetComponent<UIPanel>() == null) container.AddComponent<UIPanel>().clipRange = new Vector4(0, 0, 1000, 1000);
			}
			foreach (UIScrollBar bar in go.GetComponentsInChildren<UIScrollBar>(true))
				foreach (UISprite sprite in new[] { bar.foreground, bar.background })
					if (sprite.GetComponent<Collider>() == null) sprite.gameObject.AddComponent<BoxCollider>();
			foreach (Component owner in go.GetComponentsInChildren<Component>(true))
			{
				foreach (FieldInfo f in Fields(owner.GetType()).Where(f => f.FieldType == typeof(Shader) && f.GetValue(owner) == null))
					f.SetValue(owner, Shader.Find(f.Name));
				foreach (FieldInfo f in Fields(owner.GetType()).Where(f => f.FieldType == typeof(PrefabInstantiator)))
					if (f.GetValue(owner) is PrefabInstantiator holder && (Widgets.TryGetValue(owner.GetType().Name + "." + f.Name, out Type widget) || Widgets.TryGetValue(f.Name, out widget)))
						Set(holder, "_prefabToInstantiate", Load(widget.Name, typeof(GameObject)));
			}
		}

		/// <summary>A screen made the way a scene holds it: woken after its instantiators are wired.</summary>
		public static T Make<T>() where T : Component
		{
			GameObject go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			T screen = go.AddComponent<T>();
			if (Dress.TryGetValue(typeof(T), out Action<Component> dress)) dress(screen);
			Wire(go);
			go.SetActive(true);
			return screen;
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		public static T Get<T>(object owner, string field) { return (T)Fields(owner.GetType()).First(f => f.Name == field).GetValue(owner); }

		public static void Set(object owner, string field, object value) { Fields(owner.GetType()).First(f => f.Name == field).SetValue(owner, value); }
	}
}
