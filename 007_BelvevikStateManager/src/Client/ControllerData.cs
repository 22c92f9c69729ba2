/*
 * Carries the display settings for one UI instance, which UIController.OverridePrefabSettings
 * copies onto a controller. The four constructors build defaults, a copy of another instance,
 * defaults plus a single notification id, or a snapshot of a live controller's settings.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvevik.StateManager.Client;

namespace Belvevik.StateManager.Client
{
    public class ControllerData
    {
        public ControllerData()
        {
            NotificationUIDList = new List<string>();
            Parent = null;
            Anchor = SceneAnchor.CENTER;
            Arguments = null;
            Priority = UIPriority.MEDIUM;
            AutoCacheAfterHide = true;
            TypeOfUI = UITypes.PANEL;
            HasBgCollider = true;
            CloseOnBgClick = true;
            Animated = true;
            AutoAckNotifications = true;
        }

        /// <summary>
        /// This is a shallow copy: the notification list and the argument array are shared with the
        /// source, so adding an id here also changes the source's list.
        /// </summary>
        public ControllerData(ControllerData data)
        {
            NotificationUIDList = data.NotificationUIDList;
            Parent = data.Parent;
            Anchor = data.Anchor;
            Arguments = data.Arguments;
            Priority = data.Priority;
            AutoCacheAfterHide = data.AutoCacheAfterHide;
            TypeOfUI = data.TypeOfUI;
            HasBgCollider = data.HasBgCollider;
            CloseOnBgClick = data.CloseOnBgClick;
            Animated = data.Animated;
            AutoAckNotifications = data.AutoAckNotifications;
        }

        /// <summary>
        /// Runs the default constructor first, then replaces its empty list with one that holds
        /// only this id.
        /// </summary>
        public ControllerData(string notificationUID)
            : this()
        {
            NotificationUIDList = new List<string>();
            NotificationUIDList.Add(notificationUID);
        }

        /// <summary>
        /// Snapshots the controller's current settings, but the notification list starts empty and
        /// Arguments is null instead of being taken from the controller.
        /// </summary>
        public ControllerData(UIController controller)
        {
            NotificationUIDList = new List<string>();
            Parent = controller.Parent;
            Anchor = controller.Anchor;
            Arguments = null;
            Priority = controller.Priority;
            AutoCacheAfterHide = controller.AutoCacheAfterHide;
            TypeOfUI = controller.TypeOfUI;
            HasBgCollider = controller.HasBgCollider;
            CloseOnBgClick = controller.CloseOnBgClick;
            Animated = controller.Animated;
            AutoAckNotifications = controller.AutoAckNotifications;
        }

        /// <summary>
        /// OverridePrefabSettings assigns this list directly, so the controller ends up sharing
        /// this same list instance.
        /// </summary>
        public List<string> NotificationUIDList { get; set; }

        public GameObject Parent { get; set; }

        public SceneAnchor Anchor { get; set; }

        public object[] Arguments { get; set; }

        public UIPriority Priority { get; set; }


        public bool AutoCacheAfterHide { get; set; }


        public UITypes TypeOfUI { get; set; }

        public bool HasBgCollider { get; set; }

        public bool CloseOnBgClick { get; set; }

        public bool Animated { get; set; }

        public bool AutoAckNotifications { get; set; }
    }
}
