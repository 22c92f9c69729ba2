/*
 * Delegate types through which the host application supplies services: the state manager instance,
 * prefab loading by resource id, the cache parent, UI actions for a controller's flags, logging
 * and GameObject depth.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belvevik.StateManager.Client
{
    public delegate API.IUIStateManager AppGetUIStateManagerInstanceHook();
    public delegate GameObject AppLoadAssetHook(string resourceId);
    public delegate Transform AppGetUICacheParentHook();
    public delegate void AppCreateUIActionsHook(UIController controller,
                                                List<API.IUIAction> actions,
                                                UIStates states);
    public delegate void AppLogHook(SMLogLevel level, string message);
    public delegate float AppCalcGameObjectDepthHook(GameObject go);
}
