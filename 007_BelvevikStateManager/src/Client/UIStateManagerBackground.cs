/*
 * Starts three repeating timers: every 0.25 seconds it resizes the background blocker, enables the
 * colliders when a background-collider panel is on Stack, and drains the manager's show/hide
 * queue. Every 0.5 seconds it checks for notifications to show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belvevik.StateManager.Manager;
using Belvevik.StateManager.Client.Events;

namespace Belvevik.StateManager.Client
{
	public class UIStateManagerBackground : MonoBehaviour
	{
		public static readonly string BACKGROUND_GO_NAME = "UIStateManagerBG";
		
		public UIStack Stack {get; set;}
		
		#region External Callbacks
		// Callback handlers
		public delegate void OnBackgroundClickHandler();
		public OnBackgroundClickHandler _bgCallback;
		#endregion

		#region Private Methods
		void Start()
		{
			InvokeRepeating("CheckBackground", 0.0f, 0.25f);
			InvokeRepeating("CheckNotifications", 0.0f, 0.5f);
			InvokeRepeating("ProcessShowHideQueue", 0.0f, 0.25f);
		}

		void ProcessShowHideQueue()
		{
			(UIStateManagerContext.Instance.UIStateManager() as UIStateManager).ProcessShowHideList();
		}

		public void CheckBackground()
		{
			// Stack must be assigned before Start, because the repeats begin with no delay.
			Stack.UpdateBackgroundBlockerSize(0, 0, 0, 0, 0);
			Stack.EnableColliders(Stack.AreAnyBgColliderPanelsOnStack());
		}

		void CheckNotifications()
		{
			((UIStateManager)UIStateManagerContext.Instance.UIStateManager()).CheckToShowNotifications();
		}

		#endregion
	}
}
