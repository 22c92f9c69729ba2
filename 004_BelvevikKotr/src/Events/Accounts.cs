/*
 * Static publish/subscribe hub for the results of account requests and for web-communication
 * errors. Callers subscribe through the public events. Other code reports that a request has
 * finished by calling the matching Trigger method, which invokes every handler on the private
 * static delegate behind that event. Because every delegate is static, handlers are shared across
 * the whole process and stay referenced until they are removed. Most add accessors remove the
 * handler before adding it, so subscribing the same handler twice still gives one call per
 * trigger.
 */
using System;

namespace Belvevik.Kotr.Events
{
	public class Accounts
    {
        #region Public Delegates
        /// <summary>
        /// Callback shape shared by the account events: a success flag, an integer code and a
        /// message string, passed through unchanged from the Trigger call.
        /// </summary>
        public delegate void SimpleBoolEvent(bool success, int code, String msg);
        
        /// <summary>
        /// Unlike most events here, add only appends, so a handler subscribed twice runs twice per
        /// trigger and needs two removals to be fully detached.
        /// </summary>
        public static event SimpleBoolEvent OnMasterSessionExRequestCompleted
        {
            add
            {
                OnMasterSessionExRequestCompletedDelegate += value;
            }
            remove
            {
                OnMasterSessionExRequestCompletedDelegate -= value;
            }
        }
        private static SimpleBoolEvent OnMasterSessionExRequestCompletedDelegate;
        /// <summary>
        /// Fires OnMasterSessionExRequestCompleted despite the different method name; with no
        /// subscribers the null check makes the call a no-op.
        /// </summary>
        public static void TriggerOnCreateMasterSessionExRequestCompleted(bool success, int code, String msg)
		{
			// Handlers run synchronously, in subscription order, on the caller's thread; if one
			// throws, the exception reaches the Trigger caller and later handlers in the list are
			// skipped.
			if (OnMasterSessionExRequestCompletedDelegate != null)
				OnMasterSessionExRequestCompletedDelegate(success, code, msg);
		}
		
        public static event SimpleBoolEvent OnGetMasterIdRequestCompleted
        {
            add
            {
                // Removing first makes subscription idempotent: removing a handler that is not
                // present leaves the delegate unchanged, so the net effect is exactly one
                // registration of that handler.
                OnGetMasterIdRequestCompletedDelegate -= value;
                OnGetMasterIdRequestCompletedDelegate += value;
            }
            remove
            {
                OnGetMasterIdRequestCompletedDelegate -= value;
            }
        }
        private static SimpleBoolEvent OnGetMasterIdRequestCompletedDelegate;
        public static void TriggerOnGetMasterIdRequestCompleted(bool success, int code, string msg)
        {
            if (OnGetMasterIdRequestCompletedDelegate != null)
                OnGetMasterIdRequestCompletedDelegate(success, code, msg);
        }
		
        public static event SimpleBoolEvent OnGetInstanceAccountsRequestCompleted
        {
            add
            {
                OnGetInstanceAccountsRequestCompletedDelegate -= value;
                OnGetInstanceAccountsRequestCompletedDelegate += value;
            }
            remove
            {
                OnGetInstanceAccountsRequestCompletedDelegate -= value;
            }
        }
        private static SimpleBoolEvent OnGetInstanceAccountsRequestCompletedDelegate;
        public static void TriggerOnGetInstanceAccountsRequestCompleted(bool success, int code, string msg)
        {
            if (OnGetInstanceAccountsRequestCompletedDelegate != null)
                OnGetInstanceAccountsRequestCompletedDelegate(success, code, msg);
        }
		
        public static event SimpleBoolEvent OnCreateInstanceSessionCompleted
        {
            add
            {
                OnCreateInstanceSessionCompletedDelegate -= value;
                OnCreateInstanceSessionCompletedDelegate += value;
            }
            remove
            {
                OnCreateInstanceSessionCompletedDelegate -= value;
            }
        }
        private static SimpleBoolEvent OnCreateInstanceSessionCompletedDelegate;
        public static void TriggerOnCreateInstanceSessionCompleted(bool success, int code, string msg)
        {
            if (OnCreateInstanceSessionCompletedDelegate != null)
                OnCreateInstanceSessionCompletedDelegate(success, code, msg);
        }

        public static event SimpleBoolEvent OnCreateMobileAccountComplete
        {
            add
            {
                OnCreateMobileAccountCompleteDelegate -= value;
                OnCreateMobileAccountCompleteDelegate += value;
            }
            remove
            {
                OnCreateMobileAccountCompleteDelegate -= value;
            }
        }
        private static SimpleBoolEvent OnCreateMobileAccountCompleteDelegate;
        public static void TriggerOnCreateMobileAccountComplete(bool success, int code, string msg)
        {
            if (OnCreateMobileAccountCompleteDelegate != null)
                OnCreateMobileAccountCompleteDelegate(success, code, msg);
        }
        
        private static SimpleBoolEvent OnGetMasterAccountCompleteDelegate;

        public static event SimpleBoolEvent OnAddAuthenticationToMasterIdCompleted
        {
            add
            {
                OnAddAuthenticationToMasterIdCompletedDelegate -= value;
                OnAddAuthenticationToMasterIdCompletedDelegate += value;
            }
            remove
            {
                OnAddAuthenticationToMasterIdCompletedDelegate -= value;
            }
        }
        private static SimpleBoolEvent OnAddAuthenticationToMasterIdCompletedDelegate;

        /// <summary>
        /// The exception and error events use the single-string WebCommExceptionEvent shape rather
        /// than SimpleBoolEvent, and both follow the same remove-then-add pattern.
        /// </summary>
        public static event WebCommExceptionEvent OnWebCommExceptionEventOccured
        {
            add
            {
                OnWebCommExceptionEvent -= value;
                OnWebCommExceptionEvent += value;
            }
            remove
            {
                OnWebCommExceptionEvent -= value;
            }
        }
        private static WebCommExceptionEvent OnWebCommExceptionEvent;
        /// <summary>
        /// Passes the text straight to subscribers; nothing is logged or stored when no handler is
        /// registered.
        /// </summary>
        public static void TriggerWebCommExceptionEvent(string text)
        {
            if(OnWebCommExceptionEvent != null)
                OnWebCommExceptionEvent(text);
        }

        public static event WebCommExceptionEvent OnWebCommErrorEventOccured
        {
            add
            {
                OnWebCommErrorEvent -= value;
                OnWebCommErrorEvent += value;
            }
            remove
            {
                OnWebCommErrorEvent -= value;
            }
        }
        private static WebCommExceptionEvent OnWebCommErrorEvent;
        public static void TriggerWebCommErrorEvent(string text)
        {
            if(OnWebCommErrorEvent != null)
                OnWebCommErrorEvent(text);
        }

        public delegate void WebCommExceptionEvent(string text);
        #endregion

		/// <summary>
		/// Trigger for OnAddAuthenticationToMasterIdCompleted, placed after the region but behaving
		/// like the other triggers: a null check, then a synchronous invocation.
		/// </summary>
		public static void TriggerOnAddAuthenticationToMasterIdCompleted(bool success, int code, string msg)
		{
			if (OnAddAuthenticationToMasterIdCompletedDelegate != null)
				OnAddAuthenticationToMasterIdCompletedDelegate(success, code, msg);
		}
	}
}
