/*
 * Connects the client to a shared UI state manager. InitStateManagerAppHooks puts this plugin's
 * methods on the shared UIStateManagerContext, and the library then calls back into them to log,
 * load assets, parent cached objects, compute depth and build client-specific actions.
 * SetupBackgroundClickListener is a separate step that makes a click on a background collider hide
 * the topmost window. CreateUIActions turns UIStates flags into action objects bound to scene
 * components that it looks up by name.
 */
using System.Collections.Generic;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Utils;
using Belvevik.View.Shared.UI;
using Belvevik.Kotr.View.Shared.UI.Queues;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
    /// <summary>
    ///     Client specific (Kotr) plugin for the UI state manager.
    /// </summary>
    public class UIStateManagerPlugin
    {
        public UIStateManagerPlugin()
        {
        }

        /// <summary>
        /// Only LoadAsset reads this, so it must be assigned before the state manager loads its
        /// first asset, or that load throws.
        /// </summary>
        public AssetBundleManager AssetManager { get; set; }

        /// <summary>
        ///     Provide the kotr client with its own application specific version of hooks
        /// </summary>
        public void InitStateManagerAppHooks()
        {
            // Each assignment replaces the hook already on the shared context. Because these are
            // instance method groups, the context holds this plugin and calls into it from then
            // on.
            UIStateManagerContext.Instance.Log = Log;
            UIStateManagerContext.Instance.AssetLoader = LoadAsset;
            UIStateManagerContext.Instance.CacheParent = GetClientSingletonTransform;
            UIStateManagerContext.Instance.CalcDepth = CalcDepth;
            UIStateManagerContext.Instance.CustomUIActions = CreateUIActions;
        }

        /// <summary>
        ///     Add a listener to the background collider used for closing the last window
        /// </summary>
        public void SetupBackgroundClickListener()
        {
            // GameObject.Find matches only active objects with exactly this name and gives null
            // when none matches, in which case the loop below throws.
            GameObject backgrounds = GameObject.Find("UIStateManagerBG");
            // GetComponentsInChildren also returns colliders on the background root itself, not
            // only on its descendants.
            foreach (BoxCollider bgCollider in backgrounds.GetComponentsInChildren<BoxCollider>())
            {
                UIEventListener listener = UIEventListener.Get(bgCollider.gameObject);
                // Removing before adding leaves exactly one subscription per collider even if this
                // setup runs more than once; removing a handler that was never attached does
                // nothing.
                listener.onClick -= OnBgClick;
                listener.onClick += OnBgClick;
            }
        }

        /// <summary>
        ///     Called when the available colliders are clicked, 
        ///     This will only fire for background colliders.
        /// </summary>
        private void OnBgClick(GameObject go)
        {
            Debug.Log("BGCollider hit::" + go.name);
            // The context's UIStateManager is invoked to get the current manager, which then hides
            // its topmost window.
            UIStateManagerContext.Instance.UIStateManager.Invoke().HideTopmostOnBgClick();
        }

        #region Application hooks

        /// <summary>
        /// The mapping is not one to one by name: library DEBUG stays DEBUG, INFO becomes WARN
        /// and WARN becomes INFO. FATAL and unknown values fall back to DEBUG.
        /// </summary>
        private LogLevel ToAppLogLevel(SMLogLevel libLogLevel)
        {
            // This start value is also what the default branch returns, so FATAL or any unlisted
            // level logs as DEBUG.
            LogLevel result = LogLevel.DEBUG;
            switch (libLogLevel)
            {
                case SMLogLevel.DEBUG:
                    result = LogLevel.DEBUG;
                    break;
                case SMLogLevel.ERROR:
                    result = LogLevel.ERROR;
                    break;
                case SMLogLevel.INFO:
                    result = LogLevel.WARN;
                    break;
                case SMLogLevel.WARN:
                    result = LogLevel.INFO;
                    break;
                default:
                    result = LogLevel.DEBUG;
                    break;
            }

            return result;
        }

        private void Log(SMLogLevel logLevel, string message)
        {
            LogLevel appLogLvl = ToAppLogLevel(logLevel);
            UIStateManagerContext context = UIStateManagerContext.Instance;
            // The message level and the context's LogFilter go through the same mapping, so the
            // test compares app levels. If the filter is library WARN, it becomes app INFO, and a
            // library INFO message (app WARN) is logged only if WARN is not greater than INFO in
            // LogLevel's order. With no context, nothing is logged.
            if (context != null && appLogLvl <= ToAppLogLevel(context.LogFilter))
            {
                Logger.LogUi(appLogLvl, message);
            }
        }

        private GameObject LoadAsset(string resourceId)
        {
            // A direct cast is used, so a loaded object that is not a GameObject throws
            // InvalidCastException, while a null result comes back as null.
            return (GameObject)AssetManager.ResourcesLoad(resourceId);
        }

        private Transform GetClientSingletonTransform()
        {
            // Objects the state manager caches are parented under the client singleton's
            // transform.
            return ClientSingleton.Instance.gameObject.transform;
        }

        /// <summary>
        /// The go argument is not read, so every UI gets the same depth.
        /// </summary>
        private float CalcDepth(GameObject go)
        {
            // always return max Z, because we want to support stacking
            // of lobby windows
            return StateManagerUtils.MaxZPerUI;
        }

        /// <summary>
        ///     Creates Kotr specific UIActions for hooking UI action callbacks into the
        ///     aspects of the client that deal with their own UI
        /// </summary>
        /// <param name="states">Include these states in computing the UI Actions</param>
        /// <param name="actions">A list to populate with the created actions</param>
        /// <param name="controller">The UI controller to add tthe ui</param>
        private void CreateUIActions(UIController controller, List<IUIAction> actions, UIStates states)
        {
            // add any Kotr specific unity objects that we will interact with
            Dictionary<string, Component> sceneComponents = ClientSingleton.Instance.UIStateManager.SceneComponents;
            // Each lookup gives null when the scene has no component under that key. Most flag
            // checks below then skip their action, but the two objectives actions are added
            // whatever the lookup returned.
            Component cameraController = sceneComponents.ContainsKey("CameraController") ?
                sceneComponents["CameraController"] : null;

            Component districtsController = sceneComponents.ContainsKey("SettlementManager") ?
                sceneComponents["SettlementManager"] : null;

            Component objectivesScreen = sceneComponents.ContainsKey("ObjectivesScreen") ?
                sceneComponents["ObjectivesScreen"] : null;

            Component queueController = sceneComponents.ContainsKey("Queue") ?
                sceneComponents["Queue"] : null;

            Component bgController = sceneComponents.ContainsKey("UIBackground") ?
                sceneComponents["UIBackground"] : null;

            Component commanderBarController = sceneComponents.ContainsKey("MapCommanderBar") ?
                sceneComponents["MapCommanderBar"] : null;

            Component gotoTileController = sceneComponents.ContainsKey("GotoTilePanel") ?
                sceneComponents["GotoTilePanel"] : null;

            Component shieldController = sceneComponents.ContainsKey("ShieldedPanel") ?
                sceneComponents["ShieldedPanel"] : null;

            // populate all the specific Kotr actions
            if ((states & UIStates.SHOW_OBJECTIVES) != 0)
            {
                // The flags are tested one by one, so a states value with both a show and a hide
                // flag adds both actions, in the order these checks run.
                actions.Add(new ObjectivesScreenUIAction(objectivesScreen, true /*visible*/));
            }

            if ((states & UIStates.HIDE_OBJECTIVES) != 0)
            {
                actions.Add(new ObjectivesScreenUIAction(objectivesScreen, false /*not visible*/));
            }

            // The flag passed is false for UNLOCK_CAMERA and true for LOCK_CAMERA. For example,
            // UNLOCK_CAMERA | LOCK_CAMERA adds an unlock action and then a lock action.
            if ((states & UIStates.UNLOCK_CAMERA) != 0 && cameraController != null)
            {
                actions.Add(new UnlockCameraUIAction(cameraController, false));
            }

            if ((states & UIStates.LOCK_CAMERA) != 0 && cameraController != null)
            {
                actions.Add(new UnlockCameraUIAction(cameraController, true));
            }

            // The bool here means hide: true for HIDE_DISTRICT_UI and false for SHOW_DISTRICT_UI.
            if ((states & UIStates.HIDE_DISTRICT_UI) != 0 && districtsController != null)
            {
                actions.Add(new HideDistrictUIAction(districtsController, true /*hide*/));
            }

            if ((states & UIStates.SHOW_DISTRICT_UI) != 0 && districtsController != null)
            {
                actions.Add(new HideDistrictUIAction(districtsController, false /*don't hide*/));
            }

            // Each queue flag picks a column type: BUILD for the build queue, RECRUIT for
            // recruits, and RESEARCH for the equipment queue.
            if ((states & UIStates.SHOW_BUILD_PENDING_QUEUE) != 0 && queueController != null)
            {
                actions.Add(new PendingQueueUIAction(queueController, BuildColumnType.BUILD));
            }

            if ((states & UIStates.SHOW_RECRUIT_PENDING_QUEUE) != 0 && queueController != null)
            {
                actions.Add(new PendingQueueUIAction(queueController, BuildColumnType.RECRUIT));
            }

            if ((states & UIStates.SHOW_EQUIPMENT_PENDING_QUEUE) != 0 && queueController != null)
            {
                actions.Add(new PendingQueueUIAction(queueController, BuildColumnType.RESEARCH));
            }

            if ((states & UIStates.HIDE_PENDING_QUEUE) != 0 && queueController != null)
            {
                // The constructor with no column type is the one used for HIDE_PENDING_QUEUE.
                actions.Add(new PendingQueueUIAction(queueController));
            }

            // DARK_BG, PAPER_BG and DISABLE_BG map to the FADED, PAPER and OFF background states.
            // If more than one is set, all three actions are queued in that order.
            if ((states & UIStates.DARK_BG) != 0 && bgController != null)
            {
                actions.Add(new BackgroundUIAction(bgController, UIBackgroundImageController.BackgroundState.FADED));
            }

            if ((states & UIStates.PAPER_BG) != 0 && bgController != null)
            {
                actions.Add(new BackgroundUIAction(bgController, UIBackgroundImageController.BackgroundState.PAPER));
            }

            if ((states & UIStates.DISABLE_BG) != 0 && bgController != null)
            {
                actions.Add(new BackgroundUIAction(bgController, UIBackgroundImageController.BackgroundState.OFF));
            }

            if ((states & UIStates.COMMANDER_BAR_ON) != 0 && commanderBarController != null)
            {
                // For the commander bar, go-to-tile and shield pairs, the ON flag passes true and
                // the OFF flag passes false.
                actions.Add(new CommanderBarUIAction(commanderBarController, true));
            }

            if ((states & UIStates.COMMANDER_BAR_OFF) != 0 && commanderBarController != null)
            {
                actions.Add(new CommanderBarUIAction(commanderBarController, false));
            }

            if ((states & UIStates.GOTO_MAP_PANEL_ON) != 0 && gotoTileController != null)
            {
                actions.Add(new GotoTileUIAction(gotoTileController, true));
            }

            if ((states & UIStates.GOTO_MAP_PANEL_OFF) != 0 && gotoTileController != null)
            {
                actions.Add(new GotoTileUIAction(gotoTileController, false));
            }

            if ((states & UIStates.SHIELD_ON) != 0 && shieldController != null)
            {
                actions.Add(new ShieldUIAction(shieldController, true));
            }

            if ((states & UIStates.SHIELD_OFF) != 0 && shieldController != null)
            {
                actions.Add(new ShieldUIAction(shieldController, false));
            }
        }

        #endregion
    }
}
