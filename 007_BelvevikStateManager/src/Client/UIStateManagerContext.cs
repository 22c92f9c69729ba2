/*
 * Holds the hook delegates the state manager calls for asset loading, cache parenting, logging,
 * per-UI actions and depth calculation, and shares one context through Instance. The constructor
 * fills each hook with a private default, so callers replace only the hooks they need. Instance
 * builds the context on first access from a new UIStateManager sized by the StateManagerUtils Z
 * constants, with a WARN log filter.
 */
using UnityEngine;
using System.Collections.Generic;

using Belvevik.StateManager.Manager;

namespace Belvevik.StateManager.Client
{
    public class UIStateManagerContext
    {
        private UIStateManager _stateManager;
        private AppCalcGameObjectDepthHook _calcDepth;
        /// <summary>
        /// DefaultLog reads LogFilter each time it logs, so assigning LogFilter after construction
        /// changes which DEBUG messages appear.
        /// </summary>
        public UIStateManagerContext(UIStateManager stateManager, SMLogLevel logFilterLevel = SMLogLevel.WARN)
        {
            _stateManager = stateManager;
            AssetLoader = DefaultAssetLoader;
            CacheParent = DefaultUICacheParent;
            Log = DefaultLog;
            UIStateManager = DefaultStateManager;
            CustomUIActions = DefaultActions;
            CalcDepth = DefaultCalcDepth;
            LogFilter = logFilterLevel;
        }

        private static UIStateManagerContext _context = null;

        public static UIStateManagerContext Instance
        {
            get
            {
                // The context is created once, on first read; later reads return the same object,
                // so hooks assigned on it apply to every caller.
                if (_context == null)
                {

                    _context = new UIStateManagerContext(new UIStateManager(Utils.StateManagerUtils.BackMostZPos, 
                        Utils.StateManagerUtils.FrontMostZPos, 
                        Utils.StateManagerUtils.MinZPerUI, 
                        Utils.StateManagerUtils.MaxZPerUI,
                        Utils.StateManagerUtils.HudBackZPos), SMLogLevel.WARN);
                }
                return _context;
            }
        }

        public AppLoadAssetHook AssetLoader { get; set; }
        public AppGetUICacheParentHook CacheParent { get; set; }
        public AppLogHook Log { get; set; }
        public AppCreateUIActionsHook CustomUIActions { get; set; }
        public AppGetUIStateManagerInstanceHook UIStateManager { get; set; }
        public AppCalcGameObjectDepthHook CalcDepth
        {
            set { _calcDepth = value; }
        }
        public SMLogLevel LogFilter { get; set; }

        private GameObject DefaultAssetLoader(string resourceId)
        {
            // Ignores resourceId and returns a new empty GameObject, so each call adds another
            // object to the scene.
            return new GameObject();
        }

        private Transform DefaultUICacheParent()
        {
            return new GameObject().transform;
        }

        /// <summary>
        /// WARN, ERROR and FATAL always reach the Unity console. DEBUG and every other level, INFO
        /// included, print only when LogFilter's value is at least DEBUG's.
        /// </summary>
        private void DefaultLog(SMLogLevel level, string message)
        {
            switch (level)
            {
                case SMLogLevel.WARN:
                    Debug.LogWarning(message);
                    break;
                case SMLogLevel.ERROR:
                case SMLogLevel.FATAL:
                    Debug.LogError(message);
                    break;
                case SMLogLevel.DEBUG:
                    if (LogFilter >= SMLogLevel.DEBUG)
                        Debug.Log(message);
                    break;
                default:
                    if (LogFilter >= SMLogLevel.DEBUG)
                        Debug.Log(message);
                    break;
            }
        }

        private API.IUIStateManager DefaultStateManager()
        {
            return _stateManager;
        }

        /// <summary>
        /// Adds nothing, so the actions list comes back exactly as the caller filled it.
        /// </summary>
        private void DefaultActions(UIController controller, List<API.IUIAction> actions, UIStates states)
        {
        }

        /// <summary>
        /// Places every GameObject at depth zero.
        /// </summary>
        float DefaultCalcDepth(GameObject go)
        {
            return 0f;
        }
    }
}
