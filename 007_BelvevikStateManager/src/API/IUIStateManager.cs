/*
 * Defines the completion callback type used by show and hide calls, and the contract of a UI state
 * manager. That contract covers a cache of scene components, a stack of UI instances queried by
 * controller or resource id, notification queueing, HUD control, and a stack of saved screen
 * history. Resource ids are the strings that name a UI both when instantiating it and when
 * querying the stack or the shown state.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvevik.StateManager.Client;

namespace Belvevik.StateManager.API
{
    /// <summary>
    /// The callback type that IUIManaged.ShowUI and HideUI accept; it is handed a MonoBehaviour.
    /// </summary>
    public delegate void OnAnimationCompleted(MonoBehaviour component);

    public interface IUIStateManager
    {
        /// <summary>
        /// Key: the prefab's/monobehaviour's name
        /// Value: the actual instance component
        /// </summary>
        Dictionary<string, Component> SceneComponents { get; }

        /// <summary>
        /// Pre-caches the GUI portion of the scene
        /// </summary>
        void SetupSceneCache(Transform parent = null);
        void UnloadCache();

        int GetUIOverlayCount();
        bool IsInStack(UIController controller);
        GameObject GetFromStack(string resourceId);
        bool IsOnTop(UIController contObject);

        /// <summary>
        /// The overload with ControllerData takes caller-supplied data; GetDefaultControllerData
        /// yields such data for a given resource id.
        /// </summary>
        GameObject InstantiateUI(string resourceId, ControllerData data, params object[] args);
        GameObject InstantiateUI(string resourceId, params object[] args);

        void DestroyUI(GameObject go);
        void ShowUI(GameObject go);
        void HideUI(GameObject go);

        bool IsShowingNotification(string notificationUID);
        bool IsQueuedNotification(string notificationUID);
        void UpdateQueuedNotification(List<string> notificationUIDList, ControllerData data, params object[] args);

        ControllerData GetDefaultControllerData(string resourceId);

        void SetHudActive(bool active);

        void HideTopmostOnBgClick();

        bool IsShowing(string resourceId);

        string GetPanelIdOnTop();

        List<string> GetStackPanelIds();

        void UpdateCommandersBarDetails(int xPos, int width, int height, int screenWidth, int screenHeight);

        /// <summary>
        /// Pop, Push and Peek are named as stack operations on HistoryState values for the topmost
        /// screen.
        /// </summary>
        HistoryState PopTopmostScreenState();

        void PushTopmostScreenState(HistoryState state);

        HistoryState PeekTopmostScreenState();
    }
}
