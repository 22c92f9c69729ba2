/*
 * Keeps the stack of shown UIs and drives each one's life: CreateUI takes an idle instance back
 * from the UICache or instantiates the prefab, ShowUI places it in depth, pushes it and queues its
 * show, and HideUI queues its hide. Pop runs once a hide completes; it removes the controller,
 * puts it back in the cache or destroys it, then lets the HUD and the notification queue catch up.
 * InstantiateUI holds a popup or notification in a priority queue while another is on the stack or
 * waiting, and CheckToShowNotifications releases the next one. Every stage action receives
 * GetStackState, built from the other stacked UIs' show-stage states. SetupSceneCache must run
 * before any caching happens; UnloadCache resets the stack, queue and anchors.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Belvevik.StateManager.Client;
using Belvevik.StateManager.Client.Events;
using Belvevik.StateManager.Collections;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Utils;

namespace Belvevik.StateManager.Manager
{
    /// <summary>
    /// The state manager: UIs are made by resource id (through the context's AssetLoader, or taken
    /// back from the UICache), stacked and shown or hidden through the show/hide queue; popups and
    /// notifications wait in a priority queue while another one is on screen; the background
    /// blocker and the HUD follow the top of the stack; the top UI keeps a history of screen states.
    /// </summary>
    public class UIStateManager : IUIStateManager
    {
        private readonly UIStack _stack;
        private readonly CachedSceneAnchors _anchors = new CachedSceneAnchors();
        /// <summary>
        /// Popups and notifications held back by InstantiateUI wait here, ordered by
        /// NotificationDataPriorityComparer, until CheckToShowNotifications takes them one at a
        /// time.
        /// </summary>
        private readonly PriorityQueue<NotificationData> _notificationQueue = new PriorityQueue<NotificationData>(new NotificationDataPriorityComparer());
        /// <summary>
        /// Only ever increases; each queued notification gets the current value, which records the
        /// order of pushes.
        /// </summary>
        private int _queuePushOrder;
        /// <summary>
        /// Null until SetupSceneCache runs. While it is null, every instance CreateUI makes is
        /// marked TemporaryCopy, so Pop destroys it instead of caching it.
        /// </summary>
        private UICache _cache;
        /// <summary>
        /// Starts true. FollowTopWithHud calls SetHudActive only when the computed value differs
        /// from this one.
        /// </summary>
        private bool _hudActive = true;
        /// <summary>
        /// _hudZPos and _minZPerUI are kept only for SetHUDPosition; the stack gets its own copies
        /// of the z range.
        /// </summary>
        private readonly float _hudZPos;
        private readonly float _minZPerUI;

        public UIStateManager(float backZPos, float frontZPos, float minZPerUI, float maxZPerUI, float hudZPos)
        {
            _stack = new UIStack(backZPos, frontZPos, minZPerUI, maxZPerUI, hudZPos);
            _hudZPos = hudZPos;
            _minZPerUI = minZPerUI;
            SceneComponents = new Dictionary<string, Component>();
            HudObjects = new List<UIController>();
            // These internal events are raised when a UI's show or hide completes, and the
            // handlers pass them on to the public UIStateManagerEvents.
            UIStateManagerInternalEvents.OnUIShownCompleteDelegate += OnUIShownComplete;
            UIStateManagerInternalEvents.OnUIHiddenCompleteDelegate += OnUIHiddenComplete;
        }

        public Dictionary<string, Component> SceneComponents { get; private set; }

        /// <summary>
        /// HUD controllers register themselves here in their Start.
        /// </summary>
        public List<UIController> HudObjects { get; private set; }

        /// <summary>
        /// Beyond this many cached UIs, hiding one unloads the least recently used idle one.
        /// </summary>
        public int MaxCachedUIs { get; set; } = 8;

        /// <summary>
        /// Resolved on each use; it supplies the cache parent, the asset loader and logging.
        /// </summary>
        private UIStateManagerContext Context { get { return UIStateManagerContext.Instance; } }

        #region Scene cache
        public void SetupSceneCache(Transform parent = null)
        {
            // Any previous cache goes first, so a second call also clears the stack, the
            // notification queue and the anchors.
            UnloadCache();
            GameObject cacheGo = new GameObject(UICache.CACHE_GO_NAME);
            cacheGo.transform.parent = parent != null ? parent : Context.CacheParent();
            _cache = cacheGo.AddComponent<UICache>();
            cacheGo.AddComponent<HistoryStateInputHandler>();
            // The blocker starts at the origin and covers the full screen; ShowUI later moves it
            // in z and UpdateCommandersBarDetails resizes it.
            _stack.SetupBackgroundBlocker(0, 0, 0, Screen.width, Screen.height);
        }

        public void UnloadCache()
        {
            if (_cache != null)
            {
                // The cache's UIs are unloaded before its GameObject is destroyed.
                _cache.UnloadAll();
                StateManagerUtils.GameObjectDestroy(_cache.gameObject);
            }
            _cache = null;
            _stack.DestroyBackgroundBlocker();
            _stack.Clear();
            _notificationQueue.Clear();
            _anchors.Reset();
        }
        #endregion

        #region Stack queries
        public int GetUIOverlayCount()
        {
            return _stack.Stack.Count;
        }

        public bool IsInStack(UIController controller)
        {
            return controller != null && _stack.Stack.Contains(controller);
        }

        /// <summary>
        /// Returns the first match in the stack's enumeration order, or null when no stacked UI has
        /// this id.
        /// </summary>
        public GameObject GetFromStack(string resourceId)
        {
            foreach (UIController controller in _stack.Stack)
            {
                if (controller.ResourceId == resourceId)
                {
                    return controller.gameObject;
                }
            }
            return null;
        }

        public bool IsOnTop(UIController contObject)
        {
            // False on an empty stack, so it is safe to call before anything is shown.
            return _stack.Stack.Count > 0 && _stack.Stack.Peek() == contObject;
        }

        public bool IsShowing(string resourceId)
        {
            return GetFromStack(resourceId) != null;
        }

        public string GetPanelIdOnTop()
        {
            // Null when the stack is empty.
            return _stack.Stack.Count > 0 ? _stack.Stack.Peek().ResourceId : null;
        }

        public List<string> GetStackPanelIds()
        {
            return _stack.Stack.Select(controller => controller.ResourceId).ToList();
        }

        /// <summary>
        /// The states the rest of the stack keeps applied through its show stages, so a stage's
        /// action for a state already in place is skipped. Activation is per object and never
        /// counts.
        /// </summary>
        public int GetStackState(UIStageTypes stage, UIController controller)
        {
            // Example: two other stacked UIs whose SHOW stages carry A|ACTIVATE and B give A|B.
            // The controller itself is skipped, and the stage argument does not change the result,
            // since only SHOW stages are read.
            int state = 0;
            foreach (UIController other in _stack.Stack)
            {
                if (other == controller)
                {
                    continue;
                }
                UIStage showStage = other.FindStage(UIStageTypes.SHOW);
                if (showStage != null)
                {
                    state |= (int)showStage._states;
                }
            }
            // Activation bits are removed from the union because they apply to each object on its
            // own.
            return state & ~(int)(UIStates.ACTIVATE | UIStates.DEACTIVATE);
        }
        #endregion

        #region Instantiate, show, hide
        public GameObject InstantiateUI(string resourceId, params object[] args)
        {
            // GetDefaultControllerData may return null. In that case the notification check below
            // is skipped and CreateUI runs with null data.
            return InstantiateUI(resourceId, GetDefaultControllerData(resourceId), args);
        }

        public GameObject InstantiateUI(string resourceId, ControllerData data, params object[] args)
        {
            // A popup or notification waits in the queue while another one is on screen (or
            // waiting); CheckToShowNotifications makes it when its turn comes.
            if (data != null && StateManagerUtils.IsNotification(data.TypeOfUI) && (IsNotificationOnStack() || _notificationQueue.Count > 0))
            {
                // The arguments travel on the data because CheckToShowNotifications later creates
                // the UI from data.Arguments.
                data.Arguments = args;
                _notificationQueue.Push(new NotificationData(resourceId, data, _queuePushOrder++));
                Context.Log(SMLogLevel.INFO, string.Format("UIStateManager::InstantiateUI(): {0} queued as notification", resourceId));
                return null;
            }
            return CreateUI(resourceId, data, args);
        }

        private GameObject CreateUI(string resourceId, ControllerData data, object[] args)
        {
            // A cached instance is reused only when it is attached, meaning idle; a detached one
            // is in use elsewhere.
            UIController controller = TakeFromCache(resourceId);
            if (controller == null)
            {
                // A null here means the prefab could not be made, and null is returned without
                // logging.
                GameObject go = StateManagerUtils.GameObjectInstantiate(resourceId);
                if (go == null)
                {
                    return null;
                }
                go.name = resourceId;
                controller = go.GetComponent<UIController>();
                if (controller == null)
                {
                    Context.Log(SMLogLevel.ERROR, string.Format("UIStateManager::InstantiateUI(): {0} has no UIController", resourceId));
                    StateManagerUtils.GameObjectDestroy(go);
                    return null;
                }
                // Awake runs on activation, before the cache snapshot and the overrides below.
                StateManagerUtils.GameObjectSetActive(go, true);
                controller.ResourceId = resourceId;
                // The first instance of a resource becomes its cache entry; the third argument
                // records whether it was given an explicit parent. The else branch covers both a
                // missing cache and an entry already in use.
                if (_cache != null && !_cache.CacheDict.ContainsKey(resourceId))
                {
                    _cache.Add(resourceId, controller, data != null && data.Parent != null);
                }
                else
                {
                    // The cached one is in use: this copy lives until it is hidden.
                    controller.TemporaryCopy = true;
                }
            }

            // Overrides from data are applied after the cache entry was recorded, so the cached
            // prefab settings stay as loaded.
            controller.OverridePrefabSettings(data);
            controller.Parent = data != null ? data.Parent : null;
            // An explicit parent from data wins; otherwise the controller's scene anchor is used,
            // and that is null when the anchor lookup failed.
            Transform parent = controller.Parent != null ? controller.Parent.transform : GetAnchor(controller.Anchor);
            controller.transform.parent = parent;
            // The transform is reset after reparenting so the UI sits at its parent's origin
            // before ShowUI sets its z.
            StateManagerUtils.ResetTransform(controller.gameObject);
            StateManagerUtils.GameObjectSetActive(controller.gameObject, true);

            controller.InitUI(args);
            // The CREATE stage runs after InitUI, so its actions see the initialized UI.
            controller.ExecuteActions(UIStageTypes.CREATE, GetStackState(UIStageTypes.CREATE, controller));
            return controller.gameObject;
        }

        private UIController TakeFromCache(string resourceId)
        {
            UICache.UICacheObject cached;
            // Returns null when there is no cache, no entry, or the entry is detached; CreateUI
            // then instantiates a fresh copy.
            if (_cache == null || !_cache.CacheDict.TryGetValue(resourceId, out cached) || !cached._attachedToCache)
            {
                return null;
            }
            return _cache.Detach(resourceId);
        }

        private Transform GetAnchor(SceneAnchor anchor)
        {
            try
            {
                return _anchors.Get(anchor);
            }
            catch (UnityException e)
            {
                Context.Log(SMLogLevel.ERROR, string.Format("UIStateManager::GetAnchor(): {0}", e.Message));
                return null;
            }
        }

        public void DestroyUI(GameObject go)
        {
            // Objects without a UIController are ignored.
            UIController controller = go != null ? go.GetComponent<UIController>() : null;
            if (controller == null)
            {
                return;
            }
            // The controller leaves the stack directly: no POPPING_FROM_STACK or
            // REGAINED_TOP_STACK stages run, and the UI is not returned to the cache.
            _stack.PopInner(controller);
            ForgetCached(controller);
            controller.ExecuteActions(UIStageTypes.DESTROY, GetStackState(UIStageTypes.DESTROY, controller));
            StateManagerUtils.GameObjectDestroy(go);
        }

        public void ShowUI(GameObject go)
        {
            UIController controller = go != null ? go.GetComponent<UIController>() : null;
            if (controller == null)
            {
                return;
            }
            // A HUD bypasses the stack and the show/hide queue and is shown at once.
            if (controller.TypeOfUI == UITypes.HUD)
            {
                StateManagerUtils.GameObjectSetActive(go, true);
                controller.ShowUI();
                return;
            }
            // Pushing a controller twice is refused, so each controller appears on the stack at
            // most once.
            if (IsInStack(controller))
            {
                Context.Log(SMLogLevel.WARN, string.Format("UIStateManager::ShowUI(): {0} is already in the stack", controller.ResourceId));
                return;
            }

            // Each UI is placed MaxZPerUI in front of the one below it, clamped to the front.
            float zPos = Mathf.Max(_stack.GetTopStackZ() - _stack.MaxZPerUI, _stack.EndZPos);
            Vector3 pos = go.transform.localPosition;
            go.transform.localPosition = new Vector3(pos.x, pos.y, zPos);

            if (_stack.Stack.Count > 0)
            {
                UIController previousTop = _stack.Stack.Peek();
                // Runs before the push, while Peek still returns the old top.
                previousTop.ExecuteActions(UIStageTypes.LOST_TOP_STACK, GetStackState(UIStageTypes.LOST_TOP_STACK, previousTop));
            }
            _stack.Stack.Push(controller);
            // The stage runs after the push; GetStackState leaves the controller out anyway.
            controller.ExecuteActions(UIStageTypes.PUSHING_ONTO_STACK, GetStackState(UIStageTypes.PUSHING_ONTO_STACK, controller));

            // The blocker moves to the new UI's z only when that UI wants a background collider
            // and a background object exists.
            if (controller.HasBgCollider && HasBackground())
            {
                _stack.SetBackgroundBlockerPosition(zPos, Screen.width, Screen.height);
            }

            UIStateManagerEvents.TriggerOnSpinnerShown();
            // The show itself may be deferred to the background object's timer; see Enqueue.
            Enqueue(new ShowHideQueueItem(controller, ShowHideQueueItem.Type.SHOW_UI));
        }

        public void HideUI(GameObject go)
        {
            UIController controller = go != null ? go.GetComponent<UIController>() : null;
            if (controller == null)
            {
                return;
            }
            // A HUD can be hidden without being on the stack. Removal from the stack happens
            // later, in Pop, once the hide completes.
            if (controller.TypeOfUI != UITypes.HUD && !IsInStack(controller))
            {
                Context.Log(SMLogLevel.WARN, string.Format("UIStateManager::HideUI(): {0} is not in the stack", controller.ResourceId));
                return;
            }
            Enqueue(new ShowHideQueueItem(controller, ShowHideQueueItem.Type.HIDE_UI));
        }

        /// <summary>
        /// The background object applies the queue on its timer; without one it is applied at once.
        /// </summary>
        private void Enqueue(ShowHideQueueItem item)
        {
            _stack.ShowHideQueue.Add(item);
            // Without a background object the queue is processed synchronously, so ShowUI and
            // HideUI have shown or started hiding before they return.
            if (!HasBackground())
            {
                ProcessShowHideList();
            }
        }

        private bool HasBackground()
        {
            return UnityEngine.Object.FindObjectOfType<UIStateManagerBackground>() != null;
        }

        public void ProcessShowHideList()
        {
            // The list is copied and cleared first, so items enqueued by ShowUI or HideUI
            // callbacks wait for the next pass instead of changing the list being walked.
            List<ShowHideQueueItem> items = new List<ShowHideQueueItem>(_stack.ShowHideQueue);
            _stack.ShowHideQueue.Clear();
            foreach (ShowHideQueueItem item in items)
            {
                // Skips controllers destroyed since they were queued, because Unity's null
                // comparison is true for destroyed objects.
                if (item._controller == null)
                {
                    continue;
                }
                if (item._type == ShowHideQueueItem.Type.SHOW_UI)
                {
                    // The object is activated before ShowUI runs.
                    StateManagerUtils.GameObjectSetActive(item._controller.gameObject, true);
                    item._controller.ShowUI();
                }
                else
                {
                    item._controller.HideUI();
                }
            }
        }

        /// <summary>
        /// Called by a controller once its hide has completed: it leaves the stack, goes back to
        /// the cache (or is destroyed), and the blocker, HUD and notification queue catch up.
        /// </summary>
        public void Pop(UIController controller)
        {
            // Controllers not on the stack are ignored, so a repeated Pop does nothing.
            if (!IsInStack(controller))
            {
                return;
            }
            // Whether it was on top is recorded before removal, because it decides whether the new
            // top gets REGAINED_TOP_STACK.
            bool wasTop = IsOnTop(controller);
            _stack.PopInner(controller);
            controller.ExecuteActions(UIStageTypes.POPPING_FROM_STACK, GetStackState(UIStageTypes.POPPING_FROM_STACK, controller));
            if (wasTop && _stack.Stack.Count > 0)
            {
                UIController newTop = _stack.Stack.Peek();
                newTop.ExecuteActions(UIStageTypes.REGAINED_TOP_STACK, GetStackState(UIStageTypes.REGAINED_TOP_STACK, newTop));
            }

            UICache.UICacheObject cached = null;
            // Only the instance owning the cache entry returns to the cache, and only when it is
            // not a temporary copy and has AutoCacheAfterHide set.
            if (!controller.TemporaryCopy && controller.AutoCacheAfterHide && _cache != null
                && _cache.CacheDict.TryGetValue(controller.ResourceId, out cached) && cached._controller == controller)
            {
                _cache.Attach(controller.ResourceId);
                // Unloads least recently used entries until the count fits or UnloadLRU reports
                // nothing to unload. Example: MaxCachedUIs 8 with 10 entries allows up to two
                // unloads.
                while (_cache.CacheDict.Count > MaxCachedUIs && _cache.UnloadLRU())
                {
                }
            }
            else
            {
                // The entry is dropped before destroying, so a later CreateUI for this id makes
                // and caches a new instance.
                ForgetCached(controller);
                StateManagerUtils.GameObjectDestroy(controller.gameObject);
            }

            if (HasBackground())
            {
                _stack.UpdateBackgroundBlockerPositionAfterHide();
            }
            // The HUD and the notification queue are updated only after the stack and cache are
            // settled.
            FollowTopWithHud();
            CheckToShowNotifications();
        }

        private void ForgetCached(UIController controller)
        {
            UICache.UICacheObject cached;
            // Removes the entry only when it belongs to this controller, so destroying a temporary
            // copy leaves the original's entry in place.
            if (_cache != null && _cache.CacheDict.TryGetValue(controller.ResourceId, out cached) && cached._controller == controller)
            {
                _cache.CacheDict.Remove(controller.ResourceId);
            }
        }

        /// <summary>
        /// The HUD is shown unless a UI on the stack turned it off in its show stage (and none above
        /// it turned it back on).
        /// </summary>
        private void FollowTopWithHud()
        {
            bool active = true;
            // The last stacked UI, in this visiting order, whose show stage sets either flag
            // decides. ACTIVATE_HUD is tested after DEACTIVATE_HUD, so a stage carrying both
            // leaves the HUD on.
            foreach (UIController controller in _stack.Stack.Reverse())
            {
                UIStage showStage = controller.FindStage(UIStageTypes.SHOW);
                if (showStage == null)
                {
                    continue;
                }
                if ((showStage._states & UIStates.DEACTIVATE_HUD) != 0)
                {
                    active = false;
                }
                if ((showStage._states & UIStates.ACTIVATE_HUD) != 0)
                {
                    active = true;
                }
            }
            if (active != _hudActive)
            {
                SetHudActive(active);
            }
        }

        private void OnUIShownComplete(string resourceId)
        {
            // The public event fires first, whether or not the id is still found on the stack.
            UIStateManagerEvents.TriggerOnUIShown(resourceId);
            GameObject go = GetFromStack(resourceId);
            UIController controller = go != null ? go.GetComponent<UIController>() : null;
            // Notifications are acknowledged only for a controller that auto-acknowledges and
            // holds at least one UID.
            if (controller != null && controller.AutoAckNotifications && controller.NotificationUIDList != null && controller.NotificationUIDList.Count > 0)
            {
                UIStateManagerEvents.TriggerOnNotificationSeen(controller.NotificationUIDList);
            }
        }

        private void OnUIHiddenComplete(string resourceId)
        {
            // The id of the current top is passed along; it is null when the stack is empty.
            UIStateManagerEvents.TriggerOnUIHidden(resourceId, GetPanelIdOnTop());
        }
        #endregion

        #region Notifications
        private bool IsNotificationOnStack()
        {
            return _stack.Stack.Any(controller => StateManagerUtils.IsNotification(controller.TypeOfUI));
        }

        public bool IsShowingNotification(string notificationUID)
        {
            return _stack.Stack.Any(controller => controller.NotificationUIDList != null && controller.NotificationUIDList.Contains(notificationUID));
        }

        public bool IsQueuedNotification(string notificationUID)
        {
            foreach (NotificationData item in _notificationQueue)
            {
                if (item.Data.NotificationUIDList != null && item.Data.NotificationUIDList.Contains(notificationUID))
                {
                    return true;
                }
            }
            return false;
        }

        public void UpdateQueuedNotification(List<string> notificationUIDList, ControllerData data, params object[] args)
        {
            foreach (NotificationData item in _notificationQueue)
            {
                // Every queued entry sharing at least one UID with the list has its data replaced
                // by the same data object, and that object gets args as its Arguments.
                if (item.Data.NotificationUIDList != null && item.Data.NotificationUIDList.Intersect(notificationUIDList).Any())
                {
                    data.Arguments = args;
                    item.Data = data;
                }
            }
        }

        /// <summary>
        /// Shows the next queued notification once none is on the stack.
        /// </summary>
        public void CheckToShowNotifications()
        {
            // Shows at most one notification per call. Pop calls this after each hide, which keeps
            // the queue moving.
            if (_notificationQueue.Count == 0 || IsNotificationOnStack())
            {
                return;
            }
            NotificationData next = _notificationQueue.Pop();
            // Goes through CreateUI rather than InstantiateUI, so the popped entry is not queued
            // again. A null from CreateUI is ignored by ShowUI.
            ShowUI(CreateUI(next.ResourceId, next.Data, next.Data.Arguments));
        }
        #endregion

        /// <summary>
        /// The settings of the cached prefab when there is one, else those of the loaded asset's
        /// controller; null when the asset has none.
        /// </summary>
        public ControllerData GetDefaultControllerData(string resourceId)
        {
            UICache.UICacheObject cached;
            ControllerData data = null;
            if (_cache != null && _cache.CacheDict.TryGetValue(resourceId, out cached))
            {
                // The copy is built from the cache's prefab snapshot, which CreateUI records
                // before applying any overrides.
                data = new ControllerData(cached._prefabConfig);
            }
            else
            {
                try
                {
                    // Exceptions from the app's loader are logged, and null is returned.
                    GameObject prefab = Context.AssetLoader(resourceId);
                    UIController controller = prefab != null ? prefab.GetComponent<UIController>() : null;
                    data = controller != null ? new ControllerData(controller) : null;
                }
                catch (Exception e)
                {
                    Context.Log(SMLogLevel.ERROR, string.Format("UIStateManager::GetDefaultControllerData(): Exception from app loading {0} ({1})", resourceId, e.Message));
                }
            }
            if (data != null)
            {
                // Each caller gets a fresh, empty UID list to fill, rather than one taken from the
                // prefab.
                data.NotificationUIDList = new List<string>();
            }
            return data;
        }

        #region HUD and background
        /// <summary>
        /// HUD controllers that lock their active state follow this; the others are left alone.
        /// </summary>
        public void SetHudActive(bool active)
        {
            _hudActive = active;
            // HUDs destroyed since they registered are dropped first; Unity's null comparison
            // catches them.
            HudObjects.RemoveAll(hud => hud == null);
            foreach (UIController hud in HudObjects)
            {
                if (hud.LockHudActiveState)
                {
                    StateManagerUtils.GameObjectSetActive(hud.gameObject, active);
                }
            }
            // The event fires even when no HUD is registered.
            UIStateManagerEvents.TriggerOnHudActiveChange(active);
        }

        /// <summary>
        /// Places a HUD behind the stack, each HUD a step in front of the ones registered before it.
        /// </summary>
        public void SetHUDPosition(UIController controller)
        {
            int index = HudObjects.IndexOf(controller);
            if (index < 0)
            {
                // An unregistered HUD takes the next free slot. Example: _hudZPos 50, _minZPerUI 2
                // and index 3 give z 44.
                index = HudObjects.Count;
            }
            Vector3 pos = controller.transform.localPosition;
            controller.transform.localPosition = new Vector3(pos.x, pos.y, _hudZPos - index * _minZPerUI);
        }

        public void HideTopmostOnBgClick()
        {
            // The event fires even when the stack is empty.
            UIStateManagerEvents.TriggerOnPanelBackgroundClick();
            if (_stack.Stack.Count == 0)
            {
                return;
            }
            UIController top = _stack.Stack.Peek();
            // A click during a show or hide transition is ignored, as is a click on a top UI
            // without CloseOnBgClick.
            if (top.CloseOnBgClick && !top.ShowingOrHiding)
            {
                HideUI(top.gameObject);
            }
        }

        public void UpdateCommandersBarDetails(int xPos, int width, int height, int screenWidth, int screenHeight)
        {
            // Only the blocker is resized; the stack and its UIs are untouched.
            _stack.UpdateBackgroundBlockerSize(xPos, width, height, screenWidth, screenHeight);
        }
        #endregion

        #region Screen history
        private UIController TopController()
        {
            return _stack.Stack.Count > 0 ? _stack.Stack.Peek() : null;
        }

        /// <summary>
        /// Goes back one state on the top UI; with no state left the top UI itself is hidden.
        /// Returns the state left, or an invalid state.
        /// </summary>
        public HistoryState PopTopmostScreenState()
        {
            UIController top = TopController();
            if (top == null)
            {
                return new HistoryState(HistoryState.INVALID_ID);
            }
            // With an empty history the top UI is hidden through the show/hide queue, and an
            // invalid state is returned.
            if (top.ScreenHistoryStates.Count == 0)
            {
                HideUI(top.gameObject);
                return new HistoryState(HistoryState.INVALID_ID);
            }
            // Returns the state just removed. The event receives it together with the new top
            // state and the count left after the pop.
            HistoryState oldState = top.ScreenHistoryStates.Pop();
            HistoryState newState = PeekTopmostScreenState();
            UIStateManagerEvents.TriggerOnControllerScreenStateChange(top.ResourceId, false, oldState, newState, top.ScreenHistoryStates.Count);
            return oldState;
        }

        public void PushTopmostScreenState(HistoryState state)
        {
            UIController top = TopController();
            if (top == null)
            {
                Context.Log(SMLogLevel.WARN, "UIStateManager::PushTopmostScreenState(): no UI on the stack");
                return;
            }
            // The previous state is read before the push; it is invalid when the history was
            // empty.
            HistoryState oldState = PeekTopmostScreenState();
            top.ScreenHistoryStates.Push(state);
            UIStateManagerEvents.TriggerOnControllerScreenStateChange(top.ResourceId, true, oldState, state, top.ScreenHistoryStates.Count);
        }

        public HistoryState PeekTopmostScreenState()
        {
            UIController top = TopController();
            if (top == null || top.ScreenHistoryStates.Count == 0)
            {
                return new HistoryState(HistoryState.INVALID_ID);
            }
            return top.ScreenHistoryStates.Peek();
        }
        #endregion
    }
}
