/*
 * Static hub for the state manager's events: each event keeps its handlers in a private static
 * delegate behind explicit add/remove accessors, and each Trigger method invokes that delegate
 * only when it has handlers. An exception thrown by a handler is caught and logged as a warning
 * through the context, so it does not reach the code that raised the event. Because a multicast
 * delegate stops at the first throw, handlers later in the same list are skipped. A second,
 * internal class repeats the pattern for the show-complete and hide-complete notices that
 * UIController raises.
 */
using System;
using System.Collections.Generic;


namespace Belvevik.StateManager.Client.Events
{
	public class UIStateManagerEvents
	{
		public delegate void OnUIShown(string resourceId);
		public delegate void OnUIHidden(string resourceId, string uiOnTopResourceId);
		public delegate void OnNotificationSeen(List<String> notificationIdList);
		public delegate void OnHudActiveChange(bool active);
		public delegate void OnPanelBackgroundClick();
		public delegate void ShowHideSpinnerEvent();
		public delegate void OnScreenHistoryStateChange(string resourceId, bool added, HistoryState oldState, HistoryState newState, int stateSizeRemaining);
		public delegate void OnScreenHistoryCloseApp();

		/// <summary>
		/// These are static fields, so a handler that is never removed stays referenced, and its
		/// target object is kept alive with it, until ResetEvents runs.
		/// </summary>
		private static OnScreenHistoryCloseApp _onScreenHistoryCloseApp;
		public static event OnScreenHistoryCloseApp OnScreenHistoryCloseAppDelegate
		{
			add
			{
				_onScreenHistoryCloseApp += value;
			}
			remove
			{
				_onScreenHistoryCloseApp -= value;
			}
		}

		private static OnScreenHistoryStateChange _onScreenHistoryStateChange;
		public static event OnScreenHistoryStateChange OnScreenHistoryStateChangeDelegate
		{
			add
			{
				_onScreenHistoryStateChange += value;
			}
			remove
			{
				_onScreenHistoryStateChange -= value;
			}
		}

		/// <summary>
		/// Spinner shown and spinner hidden share one delegate type but keep separate handler
		/// lists.
		/// </summary>
		private static ShowHideSpinnerEvent _onSpinnerShown;
		public static event ShowHideSpinnerEvent OnSpinnerShownDelegate
		{
			add
			{
				_onSpinnerShown += value;
			}
			remove
			{
				_onSpinnerShown -= value;
			}
		}

		private static ShowHideSpinnerEvent _onSpinnerHide;
		public static event ShowHideSpinnerEvent OnSpinnerHideDelegate
		{
			add
			{
				_onSpinnerHide += value;
			}
			remove
			{
				_onSpinnerHide -= value;
			}
		}
		
		private static OnUIShown _onUIShown;
		public static event OnUIShown OnUIShownDelegate
		{
			add
			{
				_onUIShown += value;
			}
			remove
			{
				_onUIShown -= value;
			}
		}

		private static OnUIHidden _onUIHidden;
		public static event OnUIHidden OnUIHiddenDelegate
		{
			add
			{
				_onUIHidden += value;
			}
			remove
			{
				_onUIHidden -= value;
			}
		}

		private static OnNotificationSeen _onNotificationSeen;
		public static event OnNotificationSeen OnNotificationSeenDelegate
		{
			add
			{
				_onNotificationSeen += value;
			}
			remove
			{
				_onNotificationSeen -= value;
			}
		}

		private static OnHudActiveChange _onHudActiveChange;
		private static OnPanelBackgroundClick _onPanelBackgroundClick;
		public static event OnPanelBackgroundClick OnPanelBackgroundClickDelegate
		{
			add
			{
				_onPanelBackgroundClick += value;
			}
			remove
			{
				_onPanelBackgroundClick -= value;
			}
		}
		
		public static void TriggerOnScreenHistoryCloseApp()
		{
			// Without this check, invoking a delegate that has no subscribers would throw a
			// NullReferenceException.
			if (_onScreenHistoryCloseApp != null)
			{
				try
				{
					_onScreenHistoryCloseApp();
				}	
				catch (System.Exception ex)
				{
					// Catching here keeps a failing handler from throwing out of
					// HistoryStateInputHandler.Update when Escape is pressed.
					UIStateManagerContext.Instance.Log(Client.SMLogLevel.WARN, string.Format("UIStateManagerEvents::TriggerOnScreenHistoryCloseApp(): App exception occurred during event ({0})", ex.ToString()));
				}
			}
		}

		/// <summary>
		/// The name differs from the event it raises, which is OnScreenHistoryStateChangeDelegate.
		/// </summary>
		public static void TriggerOnControllerScreenStateChange(string resourceId, bool added, HistoryState oldState, HistoryState newState, int stateSizeRemaining)
		{
			if (_onScreenHistoryStateChange != null)
			{
				try
				{
					_onScreenHistoryStateChange(resourceId, added, oldState, newState, stateSizeRemaining);
				}	
				catch (System.Exception ex)
				{
					UIStateManagerContext.Instance.Log(Client.SMLogLevel.WARN, string.Format("UIStateManagerEvents::TriggerOnControllerScreenStateChange(): App exception occurred during event ({0})", ex.ToString()));
				}
			}
		}
		
		public static void TriggerOnSpinnerShown()
		{
			if (_onSpinnerShown != null)
			{
				try
				{
					_onSpinnerShown();
				}	
				catch (System.Exception ex)
				{
					UIStateManagerContext.Instance.Log(Client.SMLogLevel.WARN, string.Format("UIStateManagerEvents::TriggerOnSpinnerShown(): App exception occurred during event ({0})", ex.ToString()));
				}
			}
		}
		
		/// <summary>
		/// UIController calls this at the end of every show completion, whether the UI called back
		/// or the timeout fired.
		/// </summary>
		public static void TriggerOnSpinnerHide()
		{
			if (_onSpinnerHide != null)
			{
				try
				{
					_onSpinnerHide();
				}	
				catch (System.Exception ex)
				{
					UIStateManagerContext.Instance.Log(Client.SMLogLevel.WARN, string.Format("UIStateManagerEvents::TriggerOnSpinnerHide(): App exception occurred during event ({0})", ex.ToString()));
				}
			}
		}
		
		public static void TriggerOnUIShown(string resourceId)
		{
			if (_onUIShown != null)
			{
				try
				{
					_onUIShown(resourceId);
				}	
				catch (System.Exception ex)
				{
					UIStateManagerContext.Instance.Log(Client.SMLogLevel.WARN, string.Format("UIStateManagerEvents::TriggerOnUIShown(): App exception occurred during event ({0})", ex.ToString()));
				}
			}
		}

		public static void TriggerOnUIHidden(string resourceId, string uiOnTopResourceId)
		{
			if (_onUIHidden != null)
			{
				try
				{
					_onUIHidden(resourceId, uiOnTopResourceId);
				}	
				catch (System.Exception ex)
				{
					UIStateManagerContext.Instance.Log(Client.SMLogLevel.WARN, string.Format("UIStateManagerEvents::TriggerOnUIHidden(): App exception occurred during event ({0})", ex.ToString()));
				}
			}
		}

		/// <summary>
		/// The list is passed to handlers as it is, so a handler that changes it changes the
		/// caller's list.
		/// </summary>
		public static void TriggerOnNotificationSeen(List<string> notificationIdList)
		{
			if (_onNotificationSeen != null)
			{
				try
				{
					_onNotificationSeen(notificationIdList);
				}	
				catch (System.Exception ex)
				{
					UIStateManagerContext.Instance.Log(Client.SMLogLevel.WARN, string.Format("UIStateManagerEvents::TriggerOnNotificationSeen(): App exception occurred during event ({0})", ex.ToString()));
				}
			}
		}

		public static void TriggerOnHudActiveChange(bool active)
		{
			if (_onHudActiveChange != null)
			{
				try
				{
					_onHudActiveChange(active);
				}	
				catch (System.Exception ex)
				{
					UIStateManagerContext.Instance.Log(Client.SMLogLevel.WARN, string.Format("UIStateManagerEvents::TriggerOnHudActiveChange(): App exception occurred during event ({0})", ex.ToString()));
				}
			}
		}

		/// <summary>
		/// This takes no arguments, so handlers can't tell which panel's background was clicked.
		/// </summary>
		public static void TriggerOnPanelBackgroundClick()
		{
		if (_onPanelBackgroundClick != null)
			{
				try
				{
					_onPanelBackgroundClick();
				}	
				catch (System.Exception ex)
				{
					UIStateManagerContext.Instance.Log(Client.SMLogLevel.WARN, string.Format("UIStateManagerEvents::TriggerOnPanelBackgroundClick(): App exception occurred during event ({0})", ex.ToString()));
				}
			}
		}

		/// <summary>
		/// Clears all nine delegate fields of this class; the internal events keep their handlers
		/// until UIStateManagerInternalEvents.ResetEvents is called.
		/// </summary>
		public static void ResetEvents()
		{
			_onUIShown = null;
			_onUIHidden = null;
			_onNotificationSeen = null;
			_onHudActiveChange = null;
			_onPanelBackgroundClick = null;
			_onSpinnerShown = null;
			_onSpinnerHide = null;
			_onScreenHistoryStateChange = null;
			_onScreenHistoryCloseApp = null;
		}
	}

	/// <summary>
	/// Internal counterpart: UIController raises the shown-complete event from ShowCompleted and
	/// the hidden-complete event from HideCompleted, after the stage's actions have run.
	/// </summary>
	class UIStateManagerInternalEvents
	{
		public delegate void OnUIShownComplete(string resourceId);
		public delegate void OnUIHiddenComplete(string resourceId);

		private static OnUIShownComplete _onUIShownComplete;
		public static event OnUIShownComplete OnUIShownCompleteDelegate
		{
			add
			{
				_onUIShownComplete += value;
			}
			remove
			{
				_onUIShownComplete -= value;
			}
		}

		private static OnUIHiddenComplete _onUIHiddenComplete;
		public static event OnUIHiddenComplete OnUIHiddenCompleteDelegate
		{
			add
			{
				_onUIHiddenComplete += value;
			}
			remove
			{
				_onUIHiddenComplete -= value;
			}
		}

		public static void TriggerOnUIShownComplete(string resourceId)
		{
			if (_onUIShownComplete != null)
			{
				try
				{
					_onUIShownComplete(resourceId);
				}	
				catch (System.Exception ex)
				{
					// The log text names UIStateManagerEvents even though this is the internal
					// class, so search for both names when tracing these warnings.
					UIStateManagerContext.Instance.Log(Client.SMLogLevel.WARN, string.Format("UIStateManagerEvents::TriggerOnUIShownComplete(): App exception occurred during event ({0})", ex.ToString()));
				}
			}
		}

		/// <summary>
		/// In HideCompleted this fires after the controller has been popped from the stack, except
		/// for a HUD, which is never popped.
		/// </summary>
		public static void TriggerOnUIHiddenComplete(string resourceId)
		{
			if (_onUIHiddenComplete != null)
			{
				try
				{
					_onUIHiddenComplete(resourceId);
				}	
				catch (System.Exception ex)
				{
					UIStateManagerContext.Instance.Log(Client.SMLogLevel.WARN, string.Format("UIStateManagerEvents::TriggerOnUIHiddenComplete(): App exception occurred during event ({0})", ex.ToString()));
				}
			}
		}

		/// <summary>
		/// Clears only the two internal delegates; the public events keep their handlers.
		/// </summary>
		public static void ResetEvents()
		{
			_onUIShownComplete = null;
			_onUIHiddenComplete = null;
		}
	}
}
