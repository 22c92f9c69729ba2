/*
 * Drives the UI state manager through a fresh context whose asset loader builds one template
 * screen per resource id and whose custom actions log each show and hide stage as
 * "name:resourceId". Each test opens and closes screens through the Show and Hide helpers, which
 * run the engine loop for one second so animations and the hide timeout finish. It then checks the
 * stack, the cache, the notification queue and the screen history against those logs and the
 * manager's events.
 */
using System.Collections.Generic;
using System.Linq;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Client.Events;
using Belvevik.StateManager.Manager;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests
{
	/// <summary>
	/// Tests in one xUnit collection never run in parallel, which matters because they share the
	/// static engine loop, event delegates and context.
	/// </summary>
	[Collection("Engine")]
	public class StateManagerTests
	{
		/// <summary>A screen that takes its arguments, finishes showing at once and never calls back on hide, so the controller's timeout completes that.</summary>
		class FakeScreen : MonoBehaviour, IUIManaged
		{
			public object[] Args;
			public void InitUI(params object[] args) { Args = args; }
			public void ShowUI(OnAnimationCompleted callback) { callback(this); }
			public void HideUI(OnAnimationCompleted callback) { }
		}

		class RecordingAction : IUIAction
		{
			public UIController Controller;
			public string Name;
			public List<string> Log;
			public int GetStateId() { return 0; }
			/// <summary>
			/// Logging the controller's resource id tells the test which screen's stage ran, e.g.
			/// "hide:Shop".
			/// </summary>
			public void Execute() { Log.Add(Name + ":" + Controller.ResourceId); }
			public bool On { get { return true; } }
		}

		readonly UIStateManager _manager;
		readonly GameObject _center;
		readonly List<string> _loaded = new List<string>();
		readonly List<string> _actions = new List<string>();

		public StateManagerTests()
		{
			// The engine loop and the event delegates are static, so they would otherwise keep the
			// frames and handlers left by earlier tests.
			EngineLoop.Reset();
			UIStateManagerEvents.ResetEvents();
			// A fresh context and manager, as in a new process: other tests leave UIs on the shared one.
			typeof(UIStateManagerContext).GetField("_context", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			UIStateManagerContext context = UIStateManagerContext.Instance;
			_manager = (UIStateManager)context.UIStateManager();
			// InstantiateUI parents new screens under the object tagged CenterAnchor, as the first
			// test asserts.
			_center = new GameObject("Center") { tag = "CenterAnchor" };
			var templates = new Dictionary<string, GameObject>();
			// Records every load and keeps one template per id, so a repeated id gets the same
			// template back; the cache test counts these loads.
			context.AssetLoader = id =>
			{
				_loaded.Add(id);
				if (!templates.ContainsKey(id)) templates[id] = Template();
				return templates[id];
			};
			// States are flags, so a stage holding SHOW_OBJECTIVES gets a "show" action, one
			// holding HIDE_OBJECTIVES a "hide" action, and one holding both would get both.
			context.CustomUIActions = (controller, actions, states) =>
			{
				if ((states & UIStates.SHOW_OBJECTIVES) != 0) actions.Add(new RecordingAction { Controller = controller, Name = "show", Log = _actions });
				if ((states & UIStates.HIDE_OBJECTIVES) != 0) actions.Add(new RecordingAction { Controller = controller, Name = "hide", Log = _actions });
			};
			// Eight leaves room for every screen these tests open; the cache test lowers it to one
			// to force an eviction.
			_manager.MaxCachedUIs = 8;
			_manager.SetupSceneCache();
		}

		// What a prefab would hold: an inactive object with its screen and a controller whose show
		// and hide stages carry one state each.
		static GameObject Template()
		{
			var go = new GameObject("template");
			go.SetActive(false);
			go.AddComponent<FakeScreen>();
			UIController controller = go.AddComponent<UIController>();
			controller.StageList.Add(new UIStage { _id = UIStageTypes.SHOW, _states = UIStates.SHOW_OBJECTIVES });
			controller.StageList.Add(new UIStage { _id = UIStageTypes.HIDE, _states = UIStates.HIDE_OBJECTIVES });
			return go;
		}

		GameObject Show(string id, ControllerData data = null)
		{
			GameObject go = data == null ? _manager.InstantiateUI(id) : _manager.InstantiateUI(id, data);
			_manager.ShowUI(go);
			// One second lets the show and its stage actions run before the test asserts.
			EngineLoop.RunSeconds(1f);
			return go;
		}

		void Hide(GameObject go)
		{
			_manager.HideUI(go);
			// The hide only completes through the controller's timeout, so this second waits it
			// out.
			EngineLoop.RunSeconds(1f);
		}

		[Fact]
		public void InstantiateUIByResourceIdThenShowPutsItOnTop()
		{
			var shown = new List<string>();
			UIStateManagerEvents.OnUIShownDelegate += shown.Add;

			// The extra arguments reach the screen's InitUI unchanged, which the next line checks.
			GameObject go = _manager.InstantiateUI("Shop", "gold", 5);
			Assert.Equal(new object[] { "gold", 5 }, go.GetComponent<FakeScreen>().Args);
			Assert.Equal(_center.transform, go.transform.parent);
			_manager.ShowUI(go);
			EngineLoop.RunSeconds(1f);

			Assert.Equal("Shop", go.name);
			Assert.True(go.activeSelf);
			Assert.Equal("Shop", _manager.GetPanelIdOnTop());
			Assert.Contains("Shop", shown);
		}

		[Fact]
		public void StackedUIsRunTheirStageActionsAndHideBackToTheOneBelow()
		{
			var hidden = new List<string>();
			UIStateManagerEvents.OnUIHiddenDelegate += (id, top) => hidden.Add(id + ">" + top);
			GameObject map = Show("Map");
			GameObject shop = Show("Shop");

			// Ids come top first, and the newer screen sits at a lower z, in front of the one
			// below.
			Assert.Equal(new[] { "Shop", "Map" }, _manager.GetStackPanelIds());
			Assert.True(shop.transform.localPosition.z < map.transform.localPosition.z);
			Hide(shop);

			Assert.Equal(new[] { "Map" }, _manager.GetStackPanelIds());
			Assert.Contains("show:Map", _actions);
			// Exactly once: hiding Shop runs its own hide stage but neither reruns its show stage
			// nor hides Map.
			Assert.Single(_actions.FindAll(a => a == "show:Shop"));
			Assert.Contains("hide:Shop", _actions);
			Assert.DoesNotContain("hide:Map", _actions);
			Assert.False(shop.activeSelf);
			Assert.Contains("Shop>Map", hidden);
		}

		[Fact]
		public void CacheHandsBackAHiddenUIAndUnloadsTheLeastRecentlyUsed()
		{
			GameObject first = Show("Shop");
			Hide(first);
			GameObject again = Show("Shop");
			Hide(again);

			// The hidden Shop comes back from the cache, so the loader ran for Shop alone.
			Assert.Same(first, again);
			Assert.Equal(new[] { "Shop" }, _loaded.Distinct());

			_manager.MaxCachedUIs = 1;
			GameObject map = Show("Map");
			Hide(map);
			// With room for only one, hiding Map evicts the older Shop, and Unity's overloaded ==
			// reports the destroyed object as null.
			Assert.True(first == null);
			Assert.Same(map, _manager.InstantiateUI("Map"));
		}

		[Fact]
		public void QueuedNotificationsShowOneAtATimeInPriorityOrder()
		{
			ControllerData Popup(string uid, UIPriority priority)
			{
				return new ControllerData(uid) { TypeOfUI = UITypes.POPUP, Priority = priority };
			}
			GameObject first = Show("Alert", Popup("n1", UIPriority.HIGH));
			// Null means the popup was queued behind the one showing, not made.
			Assert.Null(_manager.InstantiateUI("Reward", Popup("n2", UIPriority.MEDIUM)));
			Assert.Null(_manager.InstantiateUI("Levelup", Popup("n3", UIPriority.LOW)));
			Assert.True(_manager.IsShowingNotification("n1"));
			Assert.True(_manager.IsQueuedNotification("n2"));

			Hide(first);
			// The queue's comparer hands out the lowest priority value first.
			Assert.Equal(new[] { "Levelup" }, _manager.GetStackPanelIds());
			Assert.True(_manager.IsShowingNotification("n3"));
			Hide(_manager.GetFromStack("Levelup"));
			Assert.Equal(new[] { "Reward" }, _manager.GetStackPanelIds());
			Assert.False(_manager.IsQueuedNotification("n2"));
		}

		[Fact]
		public void ScreenHistoryIsPushedPeekedAndPoppedThenTheBackKeyClosesTheScreenAndTheApp()
		{
			var changes = new List<string>();
			// Each entry is the id, + for a push or - for a pop, the new state's id and the count
			// left: pushing 1 and 2 then popping gives "Shop-1/1".
			UIStateManagerEvents.OnScreenHistoryStateChangeDelegate += (id, added, oldState, newState, left) => changes.Add(id + (added ? "+" : "-") + newState.id + "/" + left);
			int closeApp = 0;
			UIStateManagerEvents.OnScreenHistoryCloseAppDelegate += () => closeApp++;
			Show("Shop");

			_manager.PushTopmostScreenState(new HistoryState(1));
			_manager.PushTopmostScreenState(new HistoryState(2));
			Assert.Equal(2, _manager.PeekTopmostScreenState().id);
			Assert.Equal(2, _manager.PopTopmostScreenState().id);
			Assert.Equal(1, _manager.PeekTopmostScreenState().id);
			Assert.Equal(new[] { "Shop+1/1", "Shop+2/2", "Shop-1/1" }, changes);

			// The first Escape pops the one remaining state, leaving an invalid top state. The
			// second Escape hides Shop. Only the third, with nothing open, raises the close-app
			// event.
			EngineLoop.PressKey(KeyCode.Escape);
			EngineLoop.RunFrame();
			Assert.False(_manager.PeekTopmostScreenState().IsValid());
			EngineLoop.PressKey(KeyCode.Escape);
			EngineLoop.RunSeconds(1f);
			Assert.Equal(0, _manager.GetUIOverlayCount());
			Assert.Equal(0, closeApp);
			EngineLoop.PressKey(KeyCode.Escape);
			EngineLoop.RunFrame();
			Assert.Equal(1, closeApp);
		}
	}
}
