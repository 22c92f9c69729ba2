using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Belvevik.StateManager.Client;
using Belvevik.StateManager.Collections;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Utils;

namespace Belvevik.StateManager.Manager
{
    /// <summary>
    /// Ordering key for the notification queue: Priority first, then QueuePushOrder as a
    /// tie-breaker so notifications of equal priority keep their arrival order.
    /// </summary>
    public class NotificationData
    {
        public string ResourceId { get; protected set; }
        public ControllerData Data { get; set; }
        public int QueuePushOrder { get; protected set; }

        public NotificationData(string resourceId, ControllerData data, int queuePushOrder)
        {
            ResourceId = resourceId;
            Data = data;
            QueuePushOrder = queuePushOrder;
        }

        /// <summary>
        /// Both operators read Data.Priority without a null check, so Data must be set before a
        /// comparison.
        /// </summary>
        public static bool operator <(NotificationData lhs, NotificationData rhs)
        {
            if(lhs.Data.Priority == rhs.Data.Priority)
            {
                return lhs.QueuePushOrder < rhs.QueuePushOrder;
            }
            else
            {
                return (int)lhs.Data.Priority < (int)rhs.Data.Priority;
            }
        }

        public static bool operator >(NotificationData lhs, NotificationData rhs)
        {
            if(lhs.Data.Priority == rhs.Data.Priority)
            {
                return lhs.QueuePushOrder > rhs.QueuePushOrder;
            }
            else
            {
                return (int)lhs.Data.Priority > (int)rhs.Data.Priority;
            }
        }
    }

    /// <summary>
    /// Inverted comparison: a greater item sorts first, so PriorityQueue.Pop, which takes from the
    /// end, returns the lowest priority value and, on a tie, the earliest push. For example,
    /// priorities 2,1,1 pushed with orders 0,1,2 pop as order 1, then 2, then 0.
    /// </summary>
    public class NotificationDataPriorityComparer : IComparer<NotificationData>
    {
        public int Compare(NotificationData lhs, NotificationData rhs)
        {
            if (lhs > rhs)
            {
                return -1;
            }
            else if (lhs < rhs)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Show and hide requests are queued and then applied together, so that activation happens in a
    /// single pass.
    /// </summary>
    public struct ShowHideQueueItem
    {
        public enum Type
        {
            HIDE_UI = 0,
            SHOW_UI,
        }

        public UIController _controller;
        public Type _type;

        public ShowHideQueueItem(UIController controller, Type type)
        {
            _controller = controller;
            _type = type;

            // We deactivate here because we need to ensure that the show/hide queue is cleared before
            // we deactivate them, otherwise the user could see a flash of the UI as it briefly gets
            // shown and then deactivated in the order they were added to the show/hide queue.
            if (_type == Type.SHOW_UI)
            {
            	// Unity 4.1 does a factory reset when a game object is created.  At a minimum, this means there is a transform on each game object.
            	// I suspect that in creating this UiController, we create all its game objects and at the time of creating them, they have random
            	// transform data (i.e. they aren't all 0 at the origin, so therefore are placed in the world differently).  During the frame this
            	// ui controller was created in, the random transforms are calculated and the UI is a little off - later on, when the UI is setup, 
            	// the correct transform is applied shortly after the coluiController is created.
            	//
            	// Our solution was to explicitly deactivate it when it is created, so during the creation frame, it has all these random transform and
            	// scale values, but since it is disabled is invisible.  After gameObjectSetActive commands are executed (which means the UI has been 
            	// setup and ready to be shown), the UI is enabled and shown and will have the correct values (there will not be a brief flash of
            	// the default transform values)
                StateManagerUtils.GameObjectSetActive(_controller.gameObject, false);
            }
        }
    }

    /// <summary>
    /// Owns UI controllers that are not on screen: an attached entry is parented under this object
    /// and inactive, and a detached entry is in use.
    /// </summary>
    public class UICache : MonoBehaviour
    {
        public static readonly string CACHE_GO_NAME = "UICache";

        public UICache() {}
        public Dictionary<string, UICacheObject> CacheDict { get; protected set; }

        public class UICacheObject
        {
            public string _resourceId;
            public UIController _controller;
            public ControllerData _prefabConfig;
            /// <summary>
            /// Compared with Time.time, which counts scene time in seconds, so it pauses with
            /// timeScale.
            /// </summary>
            public float _lastUsedTime; // time since startup when this was last used, mostly used for UnloadLRU()
            public bool _attachedToCache;
            public bool _hasCustomParent;

            public UICacheObject(string resourceId, UIController controller, bool hasCustomParent)
            {
                _resourceId = resourceId;
                _controller = controller;
                _attachedToCache = false;
                _hasCustomParent = hasCustomParent;
                // Takes a snapshot of the controller's settings when it is first cached, so Attach
                // can undo any changes made while it was in use.
                _prefabConfig = new ControllerData(_controller);

                UpdateLastAccessedTime();
            }

            public void UpdateLastAccessedTime()
            {
                _lastUsedTime = Time.time;
            }

            public float SecondsSinceLastAccess
            {
                // Abs keeps the result non-negative even if the stored time is later than
                // Time.time.
                get { return Mathf.Abs(Time.time - _lastUsedTime); }
            }

            public string AttachedStatus()
            {
                return _attachedToCache ? "ATTACHED" : "DETACHED";
            }

            public void RestorePrefabConfig()
            {
                _controller.Anchor = _prefabConfig.Anchor;
                _controller.Parent = _prefabConfig.Parent;
                _controller.Priority = _prefabConfig.Priority;
                _controller.AutoCacheAfterHide = _prefabConfig.AutoCacheAfterHide;
                _controller.TypeOfUI = _prefabConfig.TypeOfUI;
                _controller.HasBgCollider = _prefabConfig.HasBgCollider;
            }

            /// <summary>
            /// A smaller last-used time means the entry is older, so the minimum under this
            /// operator is the least recently used entry.
            /// </summary>
            public static bool operator<(UICacheObject lhs, UICacheObject rhs)
            {
                return lhs._lastUsedTime < rhs._lastUsedTime;
            }

            public static bool operator>(UICacheObject lhs, UICacheObject rhs)
            {
                return lhs._lastUsedTime > rhs._lastUsedTime;
            }
        };

        /// <summary>
        /// The dictionary exists only after Awake, so calling cache methods on a component that has
        /// not been awakened fails.
        /// </summary>
        void Awake()
        {
            CacheDict = new Dictionary<string, UICacheObject>();
        }

        private UICacheObject Find(string resourceId)
        {
            UICacheObject obj = null;
            CacheDict.TryGetValue(resourceId, out obj);
            return obj;
        }

        /// <summary>
        /// Logs an ERROR on a miss, so use Find for lookups where a miss is expected.
        /// </summary>
        public UICacheObject Get(string resourceId)
        {
            UICacheObject obj = Find(resourceId);
            if (obj == null)
            {
                UIStateManagerContext.Instance.Log(SMLogLevel.ERROR, String.Format("UICache::Get(): Failed to find any resource with ID {0} in the cache", resourceId));
                return null;
            }
            return obj;
        }

        /// <summary>
        /// Duplicate ids throw, and a new entry starts out detached (in use) until Attach is
        /// called.
        /// </summary>
        public void Add(string resourceId, UIController controller, bool hasCustomParent)
        {
            if (CacheDict.ContainsKey(resourceId))
            {
                throw new UIAssetLoadException(String.Format("UICache:Add(): Trying to add resource {0} which already has a UICache entry", resourceId));
            }
            UICacheObject newObj = new UICacheObject(resourceId, controller, hasCustomParent);
            UIStateManagerContext.Instance.Log(SMLogLevel.INFO, String.Format("UICache::Add(): Adding {0} to the UICache", newObj._resourceId));
            CacheDict[resourceId] = newObj;
        }

        /// <summary>
        /// Compares instance IDs, so this is true only when the cached controller is this very
        /// instance and not another copy of the same resource.
        /// </summary>
        public bool Has(string resourceId, int instanceId)
        {
            UICacheObject obj = Get(resourceId);
            if (obj == null)
            {
                return false;
            }
            return obj._controller.GetInstanceID() == instanceId;
        }

        /// <summary>
        /// Only attached (idle) entries are candidates, so a UI that is on screen is never chosen;
        /// the result is null if all are in use.
        /// </summary>
        private UICacheObject GetFirstAttachedLRU()
        {
            if (CacheDict.Count == 0)
            {
                return null;
            }

            UICacheObject topCandidate = null;
            foreach (KeyValuePair<string, UICacheObject> kvp in CacheDict)
            {
                if (kvp.Value._attachedToCache)
                {
                    if (topCandidate == null || (kvp.Value < topCandidate))
                    {
                        topCandidate = kvp.Value;
                    }
                }
            }
            return topCandidate;
        }

        /// <summary>
        /// Returns false on an empty cache, or when nothing is idle and force is false.
        /// </summary>
        public bool UnloadLRU(bool force = false)
        {
            if (CacheDict.Count == 0)
            {
                return false;
            }

            UICacheObject candidate = GetFirstAttachedLRU();
            if (force && candidate == null)
            {
                foreach (UICacheObject obj in CacheDict.Values)
                {
                    if (candidate == null || obj < candidate)
                    {
                        candidate = obj;
                    }
                }
            }
            if (!force && candidate == null)
            {
                UIStateManagerContext.Instance.Log(SMLogLevel.WARN, "UICache::UnloadLRU(): Cannot unload LRU element as all elements are currently in use.");
                return false;
            }

            UIStateManagerContext.Instance.Log(SMLogLevel.WARN, String.Format("UICache::UnloadLRU(): Unloading {0} from the UICache, last accessed {1} seconds ago (use status: {2}).", candidate._resourceId, candidate.SecondsSinceLastAccess, candidate.AttachedStatus()));
            UIController controller = candidate._controller;
            // Keyed by the controller's ResourceId, which must match the cache key for the removal
            // to take effect.
            CacheDict.Remove(controller.ResourceId);
            StateManagerUtils.GameObjectDestroy(controller.gameObject);
            return true;
        }

        /// <summary>
        /// Destroys every cached object, attached or not; controllers that are in use are still
        /// destroyed and only produce a warning.
        /// </summary>
        public void UnloadAll()
        {
            foreach (KeyValuePair<string, UICacheObject> kvp in CacheDict)
            {
                if (!kvp.Value._attachedToCache)
                {
                    UIStateManagerContext.Instance.Log(SMLogLevel.WARN, String.Format("UICache::UnloadAll(): Unloading UI cache element {0} that is currently in use.  All elements should be attached back to the UICache before caling UnloadAll.", kvp.Value._resourceId));
                }

                // The UI Controller could be null if we unloaded it directly via its own OnLowMemory call where
                // we just destroy ourselves without making it aware.  It's kind of a side effect of only letting
                // the UI controller's game object be deleted (no real great OO way to do this in MonoBehavior).
                if (kvp.Value._controller != null)
                {
                    StateManagerUtils.GameObjectDestroy(kvp.Value._controller.gameObject);
                    kvp.Value._controller = null;
                }
            }
            CacheDict.Clear();
        }

        public void Attach(string resourceId)
        {
            UICacheObject obj = Get(resourceId);
            if(obj == null)
            {
                throw new InvalidOperationException(String.Format("UICache:Attach(): Cannot attach resource {0} to the cache as we have no record of it!", resourceId));
            }
            
            UIStateManagerContext.Instance.Log(SMLogLevel.INFO, String.Format("UICache::Attach(): Attaching {0} back to the UICache", obj._resourceId));
            // Local transform values are saved before reparenting and restored afterwards, because
            // changing the parent keeps the world pose and so changes the local values.
            Vector3 oldPos = obj._controller.gameObject.transform.localPosition;
            Quaternion oldRot = obj._controller.gameObject.transform.localRotation;
            Vector3 oldScale = obj._controller.gameObject.transform.localScale;
            obj._controller.gameObject.transform.parent = this.gameObject.transform;
            // These all get messed up from attaching, so I store it and reset it to what I got - probably a silly hack.
            obj._controller.gameObject.transform.localPosition = oldPos;
            obj._controller.gameObject.transform.localRotation = oldRot;
            obj._controller.gameObject.transform.localScale = oldScale;
            // Deactivated so that a cached UI never renders or receives input while it is idle.
            if (obj._controller.gameObject.activeSelf)
            {
                StateManagerUtils.GameObjectSetActive(obj._controller.gameObject, false);
            }

            // As we take ownership again, reset all the values we may have used back to the original prefab config
            obj.RestorePrefabConfig();
            // Notification IDs from its last use are cleared so they don't carry over to the next
            // Detach.
            obj._controller.NotificationUIDList.Clear();
            obj._attachedToCache = true;
        }

        /// <summary>
        /// Returns null both when the id is unknown and when it is already detached, so each id can
        /// have only one user at a time.
        /// </summary>
        public UIController Detach(string resourceId)
        {
            UICacheObject obj = Get(resourceId);
            if (obj == null)
            {
                return null;
            }

            if (!obj._attachedToCache)
            {
                UIStateManagerContext.Instance.Log(SMLogLevel.ERROR, String.Format("UICache::Detach(): Item {0} is already in use.", obj._controller.ResourceId));
                return null;
            }

            UIStateManagerContext.Instance.Log(SMLogLevel.INFO, String.Format("UICache::Detach(): Loading {0} from the UICache", obj._resourceId));
            // Unparented to the scene root; the caller is expected to reparent and activate it.
            obj._controller.gameObject.transform.parent = null;
            obj._attachedToCache = false;
            // Marks it as recently used so UnloadLRU won't pick it soon after it is attached back.
            obj.UpdateLastAccessedTime();

            return obj._controller;
        }
    }

    #region UIState Context
    /// <summary>
    /// One layer of UI: a stack of controllers, a Z range from StartZPos (back) to EndZPos (front),
    /// and the colliders that block clicks behind open panels.
    /// </summary>
    public class UIStack
    {
        /// <summary>
        /// The blocker is placed this far beyond the top panel's Z, so it sits behind that panel
        /// but still in front of the background.
        /// </summary>
        static float BGClickOffset = 50;
        public Stack<UIController> Stack { get; set; }

        // The following 2 variables are stored so we can accurately calculate where each UI's
        // Z position will be.  It is scaled against the maximum amount of Z-space per UI, so 
        // that the default start -> end will be divided equally by the time that UI
        // pops the stack to the topmost UI element.
        public float StartZPos { get; protected set; }
        public float EndZPos { get; protected set; }

        public List<ShowHideQueueItem> ShowHideQueue { get; set; }

        private float _currZPos;
        protected float CurrZPos { set { _currZPos = value; } }
        public float MaxZPerUI { get; protected set; }
        private float _minZPerUI;
        protected float MinZPerUI { set { _minZPerUI = value; } }
        public float HudZPos { get; protected set; }

        public int State { get; set; }

        public UIStack(float backZPos,
                       float frontZPos,
                       float minZSpacePerUI,
                       float zMaxSpacePerUI,
                       float hudZPos)
        {
            Stack = new Stack<UIController>();
            
            StartZPos = backZPos;
            EndZPos = frontZPos;
            MaxZPerUI = zMaxSpacePerUI;
            MinZPerUI = minZSpacePerUI;
            HudZPos = hudZPos;

            ShowHideQueue = new List<ShowHideQueueItem>();
            
            Clear();
        }

        public void Clear()
        {
            CurrZPos = StartZPos;
            Stack.Clear();
            ShowHideQueue.Clear();
            // State is a bit set of UIStates; TurnOn ORs bits in and never clears them, so only
            // Clear resets it.
            State = 0;
        }

        public void TurnOn(int state)
        {
            State |= state;
        }

        // Checks if any UI belonging to this stack has bgcolliders enabled.
        public bool AreAnyBgColliderPanelsOnStack()
        {
            foreach (UIController uiController in Stack)
            {
                // Full-screen fixed UIs don't count, even when HasBgCollider is set.
                if ((uiController.TypeOfUI != UITypes.EXCLUSIVE_PANEL) &&
                    (uiController.HasBgCollider))
                {
                    return true;
                }
            }
            return false;
        }

        public bool AreAnyExclusivePanelsOnStack()
        {
            foreach (UIController uiController in Stack)
            {
                if (uiController.TypeOfUI == UITypes.EXCLUSIVE_PANEL)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes every occurrence of controller while keeping the order of the rest: ToArray
        /// lists the top first, so pushing from the last index rebuilds the stack bottom-up.
        /// </summary>
        public void PopInner(UIController controller)
        {
            if (Stack.Count == 0)
            {
                return;
            }

            UIController[] uiControllers = Stack.ToArray();
            Stack<UIController> newStack = new Stack<UIController>(Stack.Count);

            for (int i = uiControllers.Length - 1; i >= 0; --i)
            {
                if (!uiControllers[i].Equals(controller))
                {
                    newStack.Push(uiControllers[i]);
                }
            }
            Stack.Clear();
            Stack = newStack;
        }

        #region Background Collision Methods
        private GameObject _bgGameObject;
        private GameObject _collidersHolder;
        private BoxCollider _leftBgCollider;
        private BoxCollider _rightBgCollider;
        private BoxCollider _topBGCollider;
        private BoxCollider _commandersBGCollider;
        [BitMask(typeof(UIStates))]
        private int _actionState;
        private int _commBarXPos;
        private int _commBarWidth;
        private int _commBarHeight;
        int _screenWidth;
        int _screenHeight;

        /// <summary>
        /// SetupBackgroundBlocker
        /// - Will setup a set of box colliders around the edge of the screen to block events from going to
        ///   the background
        /// </summary>
        public void SetupBackgroundBlocker(int commBarXPos, int commBarWidth, int commBarHeight, int screenWidth, int screenHeight)
        {
            _commBarXPos = commBarXPos;
            _commBarWidth = commBarWidth;
            _commBarHeight = commBarHeight;
            _screenWidth = screenWidth;
            _screenHeight = screenHeight;

            // Sizes are in screen units with the origin at the center anchor, so half-width and
            // half-height are the edges. For example, width 1024 gives edges at -512 and 512.
            int rightCenter = _screenWidth / 2;
            int topCenter = _screenHeight / 2;
            // Any earlier blocker is destroyed first so repeated setup never leaves duplicate
            // colliders.
            DestroyBackgroundBlocker();

            //Now Setup the colliders
            GameObject center = GameObject.FindWithTag(CachedSceneAnchors.CENTER_STR);
            // With no center anchor in the scene, the method quietly builds nothing, and the
            // collider fields stay null.
            if (!center)
            {
                return;
            }

            //Create the Background GameObject
            _bgGameObject = new GameObject(Client.UIStateManagerBackground.BACKGROUND_GO_NAME);
            _bgGameObject.transform.parent = center.transform;
            StateManagerUtils.ResetTransform(_bgGameObject, Vector3.zero);

            _collidersHolder = new GameObject("CollidersHolder");
            _collidersHolder.transform.parent = _bgGameObject.transform;
            _collidersHolder.transform.localPosition = Vector3.zero;
            _collidersHolder.transform.localScale = Vector3.one;
            // Placed just behind the back of the stack (StartZPos + 1) until
            // SetBackgroundBlockerPosition moves it.
            StateManagerUtils.ResetTransform(_collidersHolder, new Vector3(0, 0, StartZPos + 1));

            // rWidth is the space to the right of the commander bar. For example, screen 1024, bar
            // at x 312 with width 400, gives rWidth 312.
            int rWidth = _screenWidth - commBarXPos - commBarWidth;
            //Create the Middle Right Side Collider
            GameObject rgo = new GameObject("rightCollider");
            rgo.transform.parent = _collidersHolder.transform;
            rgo.transform.localPosition = Vector3.zero;
            rgo.transform.localScale = Vector3.one;
            _rightBgCollider = rgo.AddComponent<BoxCollider>();
            _rightBgCollider.enabled = true;
            // Centered so the right edge touches the screen edge: 512 - 156 = 356, spanning 200 to
            // 512.
            _rightBgCollider.center = new Vector3(rightCenter - (int)(rWidth * 0.5f), 0, 0);
            _rightBgCollider.size = new Vector3(rWidth, _screenHeight, 1);

            //Create the Middle Left Side Collider
            GameObject lgo = new GameObject("leftCollider");
            lgo.transform.parent = _collidersHolder.transform;
            lgo.transform.localPosition = Vector3.zero;
            lgo.transform.localScale = Vector3.one;
            _leftBgCollider = lgo.AddComponent<BoxCollider>();
            _leftBgCollider.enabled = true;
            // Mirrors the right collider, which assumes the bar is centered horizontally;
            // UpdateBackgroundBlockerSize recomputes the left side from lWidth instead.
            _leftBgCollider.center = new Vector3(-rightCenter + (int)(rWidth * 0.5f), 0, 0);
            _leftBgCollider.size = new Vector3(rWidth, _screenHeight, 1);

            // tHeight is the whole height above the bar, so this box covers everything except the
            // bar strip.
            int tHeight = _screenHeight - commBarHeight;
            //Create the Top Collider
            GameObject tgo = new GameObject("top");
            tgo.transform.parent = _collidersHolder.transform;
            tgo.transform.localPosition = Vector3.zero;
            tgo.transform.localScale = Vector3.one;
            _topBGCollider = tgo.AddComponent<BoxCollider>();
            _topBGCollider.enabled = true;
            _topBGCollider.center = new Vector3(0, topCenter - (int)(tHeight * 0.5f), 0);
            _topBGCollider.size = new Vector3(_screenWidth, tHeight, 1);

            // Offset of the bar's center from the screen center. With the numbers above: 512 - 312
            // - 200 = 0.
            int cCenter = rightCenter - commBarXPos - (int)(commBarWidth * 0.5f);

            //Create the commanders bar collider
            tgo = new GameObject("commandersBar");
            // Parented to the background object and not to the colliders holder, so moving or
            // deactivating the holder leaves this collider alone and its enabled flag is set
            // separately.
            tgo.transform.parent = _bgGameObject.transform;
            tgo.transform.localPosition = Vector3.zero;
            tgo.transform.localScale = Vector3.one;
            _commandersBGCollider = tgo.AddComponent<BoxCollider>();
            _commandersBGCollider.enabled = true;
            _commandersBGCollider.center = new Vector3(cCenter, -topCenter + (int)(commBarHeight * 0.5f), 0);
            _commandersBGCollider.size = new Vector3(commBarWidth, commBarHeight, 1);
            // Sets the bar collider's Z from HudZPos instead of the stack's Z.
            StateManagerUtils.ResetTransform(tgo, new Vector3(0, 0, HudZPos + 10));

            UIStateManagerBackground bg = _bgGameObject.AddComponent<UIStateManagerBackground>();
            bg.Stack = this;
        }

        public void DestroyBackgroundBlocker()
        {
            if (_bgGameObject != null)
            {
                StateManagerUtils.GameObjectDestroy(_bgGameObject);
                _bgGameObject = null;
                _collidersHolder = null;
                _rightBgCollider = null;
                _leftBgCollider = null;
                _topBGCollider = null;
                _commandersBGCollider = null;
            }
        }

        /// <summary>
        /// Requires the blocker to exist already: _collidersHolder and _commandersBGCollider are
        /// used without null checks. The screen size arguments are not applied unless a commander
        /// bar value is non-zero.
        /// </summary>
        public void SetBackgroundBlockerPosition(float zPos, int screenWidth, int screenHeight)
        {
            _collidersHolder.transform.localPosition = new Vector3(0, 0, zPos + BGClickOffset);

            UpdateBackgroundBlockerSize(_commBarXPos, _commBarWidth, _commBarHeight, screenWidth, screenHeight);

            _collidersHolder.SetActive(true);
            _commandersBGCollider.enabled = true;
        }

        /// <summary>
        /// This is called after a Hide in the UIStateManager
        /// The function will update the position if the top of the stack has a bgcollider
        /// or will hide the background if the top no longer has a bgcollider.
        /// </summary>
        public void UpdateBackgroundBlockerPositionAfterHide()
        {
            bool found = false;
            // ToArray lists the top first, so the blocker follows the topmost panel that has a bg
            // collider.
            UIController[] uiControllers = Stack.ToArray();

            foreach (UIController uiController in uiControllers)
            {
                if (uiController.HasBgCollider)
                {
                    found = true;
                    SetBackgroundBlockerPosition(uiController.transform.localPosition.z, _screenWidth, _screenHeight);
                    break;
                }
            }

            // Also dereferences _collidersHolder without a null check, so the blocker must have
            // been set up first.
            _collidersHolder.SetActive(found);
            _commandersBGCollider.enabled = found;
        }

        public float GetTopStackZ()
        {
            float zPos = 0;
            //Figure out where this module's anchor should be
            if (Stack.Count > 0 && Stack.Peek() != null)
            {
                zPos = Stack.Peek().transform.localPosition.z;
            }
            else
            {
                zPos = StartZPos;
            }

            //Clamp the Z position so it doesn't go out of screen space bounds.
            zPos = Mathf.Clamp(zPos, EndZPos + MaxZPerUI, StartZPos);
            return zPos;
        }

        /// <summary>
        /// Stored sizes are replaced only when some commander bar value is non-zero; otherwise the
        /// last stored values are reused, and the screen size arguments are ignored.
        /// </summary>
        public void UpdateBackgroundBlockerSize(int commBarXPos = 0, int commBarWidth = 0, int commBarHeight = 0, int screenWidth = 0, int screenHeight = 0)
        {
            if (commBarXPos != 0 ||
                commBarWidth != 0 ||
                commBarHeight != 0)
            {
                _commBarXPos = commBarXPos;
                _commBarWidth = commBarWidth;
                _commBarHeight = commBarHeight;
                _screenWidth = screenWidth;
                _screenHeight = screenHeight;
            }

            int rightCenter = _screenWidth / 2;
            int topCenter = _screenHeight / 2;

            // Any missing collider triggers a full rebuild instead of a resize.
            if (_rightBgCollider == null ||
                _leftBgCollider == null ||
                _topBGCollider == null ||
                _commandersBGCollider == null)
            {
                SetupBackgroundBlocker(_commBarXPos, _commBarWidth, _commBarHeight, _screenWidth, _screenHeight);
            }
            else
            {
                int rWidth = _screenWidth - _commBarXPos - _commBarWidth;
                _rightBgCollider.center = new Vector3(rightCenter - (int)(rWidth * 0.5f), 0, 0);
                _rightBgCollider.size = new Vector3(rWidth, _screenHeight, 1);

                // Left width is what remains after the right side and the bar, so an off-center
                // bar is handled here. For example: 1024 - 312 - 400 = 312.
                int lWidth = _screenWidth - rWidth - _commBarWidth;
                _leftBgCollider.center = new Vector3((int)(lWidth * 0.5f) - rightCenter, 0, 0);
                _leftBgCollider.size = new Vector3(lWidth, _screenHeight, 1);

                int tHeight = _screenHeight - _commBarHeight;
                _topBGCollider.center = new Vector3(0, topCenter - (int)(tHeight * 0.5f), 0);
                _topBGCollider.size = new Vector3(_screenWidth, tHeight, 1);

                int cCenter = rightCenter - _commBarXPos - (int)(_commBarWidth * 0.5f);
                // Here the X is the negated offset, unlike in SetupBackgroundBlocker; the two
                // agree only when cCenter is 0.
                _commandersBGCollider.center = new Vector3(-cCenter, -topCenter + (int)(_commBarHeight * 0.5f), 0);
                _commandersBGCollider.size = new Vector3(_commBarWidth, _commBarHeight, 1);
            }
        }

        /// <summary>
        /// Null checks let this run before setup or after the blocker is destroyed.
        /// </summary>
        public void EnableColliders(bool enable)
        {
            if (_collidersHolder != null)
            {
                _collidersHolder.SetActive(enable);
            }
            if (_commandersBGCollider != null)
            {
                _commandersBGCollider.enabled = enable;
            }
        }
        #endregion
    }
    #endregion
}
