/*
 * Static event hub for the startup download flow. Other code subscribes handlers to five static
 * events, and each Trigger method invokes whatever handlers are attached, doing nothing when there
 * are none. Each add accessor removes the handler before combining it, so subscribing the same
 * delegate twice leaves one entry, which runs once per trigger. Handler lists live in private
 * static fields shared by the whole process and persist until they are removed. Download outcomes,
 * success included, go through the DownloadErrorInfo event with a DownloadIssueType value;
 * AssetBundleManager reports a successful version fetch as no_error.
 */
using System;

namespace Belvevik.Kotr.Events
{
    public class Startup
    {
        /// <summary>
        /// Backing multicast delegates for the events below. Because they are static, every
        /// subscriber shares them and they outlive any single object.
        /// </summary>
        private static ResetErrorInfo OnResetErrorInfoDelegate;
        private static DownloadErrorInfo OnDownloadErrorDelegate;
        private static Events.Startup.BundleDownloadComplete OnBundleDownloadCompleteDelegate;
        private static Events.Startup.SimpleEvent OnBeginStartupDownloadsDelegate;
        private static Events.Startup.SimpleEvent OnRequestToLoadGame;

        public static event Startup.ResetErrorInfo OnResetErrorInfo
        {
            add
            {
                // Removing before combining keeps subscription idempotent: Remove does nothing if
                // value is absent, and Combine then appends it, so the list never holds the same
                // handler twice.
                Startup.OnResetErrorInfoDelegate = (Startup.ResetErrorInfo)Delegate.Remove(Startup.OnResetErrorInfoDelegate, value);
                Startup.OnResetErrorInfoDelegate = (Startup.ResetErrorInfo)Delegate.Combine(Startup.OnResetErrorInfoDelegate, value);
            }
            remove
            {
                // Removing a handler that was never added leaves the list unchanged. Removing the
                // last one sets the field to null, which is the case the Trigger methods check
                // for.
                Startup.OnResetErrorInfoDelegate = (Startup.ResetErrorInfo)Delegate.Remove(Startup.OnResetErrorInfoDelegate, value);
            }
        }
        public static event Startup.DownloadErrorInfo OnDownloadErrorInfo
        {
            add
            {
                Startup.OnDownloadErrorDelegate = (Startup.DownloadErrorInfo)Delegate.Remove(Startup.OnDownloadErrorDelegate, value);
                Startup.OnDownloadErrorDelegate = (Startup.DownloadErrorInfo)Delegate.Combine(Startup.OnDownloadErrorDelegate, value);
            }
            remove
            {
                Startup.OnDownloadErrorDelegate = (Startup.DownloadErrorInfo)Delegate.Remove(Startup.OnDownloadErrorDelegate, value);
            }
        }
        public static event Startup.BundleDownloadComplete OnBundleDownloadComplete
        {
            add
            {
                Startup.OnBundleDownloadCompleteDelegate = (Startup.BundleDownloadComplete)Delegate.Remove(Startup.OnBundleDownloadCompleteDelegate, value);
                Startup.OnBundleDownloadCompleteDelegate = (Startup.BundleDownloadComplete)Delegate.Combine(Startup.OnBundleDownloadCompleteDelegate, value);
            }
            remove
            {
                Startup.OnBundleDownloadCompleteDelegate = (Startup.BundleDownloadComplete)Delegate.Remove(Startup.OnBundleDownloadCompleteDelegate, value);
            }
        }
        public static event Startup.SimpleEvent OnBeginStartupDownloads
        {
            add
            {
                Startup.OnBeginStartupDownloadsDelegate = (Startup.SimpleEvent)Delegate.Remove(Startup.OnBeginStartupDownloadsDelegate, value);
                Startup.OnBeginStartupDownloadsDelegate = (Startup.SimpleEvent)Delegate.Combine(Startup.OnBeginStartupDownloadsDelegate, value);
            }
            remove
            {
                Startup.OnBeginStartupDownloadsDelegate = (Startup.SimpleEvent)Delegate.Remove(Startup.OnBeginStartupDownloadsDelegate, value);
            }
        }
        public static event Startup.SimpleEvent OnRequestToLoadGameDelegate
        {
            add
            {
                Startup.OnRequestToLoadGame = (Startup.SimpleEvent)Delegate.Remove(Startup.OnRequestToLoadGame, value);
                Startup.OnRequestToLoadGame = (Startup.SimpleEvent)Delegate.Combine(Startup.OnRequestToLoadGame, value);
            }
            remove
            {
                Startup.OnRequestToLoadGame = (Startup.SimpleEvent)Delegate.Remove(Startup.OnRequestToLoadGame, value);
            }
        }

        public static void TriggerResetErrorInfo()
        {
            // The null check skips invocation when nothing is subscribed. Handlers run
            // synchronously on the caller's thread in subscription order, and an exception thrown
            // by one stops the handlers after it.
            if (Startup.OnResetErrorInfoDelegate != null)
            {
                Startup.OnResetErrorInfoDelegate();
            }
        }
        /// <summary>
        /// Passes issue unchanged to every handler. AssetBundleManager calls this for failures and
        /// also with no_error after a successful manifest fetch.
        /// </summary>
        public static void TriggerDownloadErrorInfo(DownloadIssueType issue)
        {
            if (Startup.OnDownloadErrorDelegate != null)
            {
                Startup.OnDownloadErrorDelegate(issue);
            }
        }
        public static void TriggerBundleDownloadComplete()
        {
            if (Startup.OnBundleDownloadCompleteDelegate != null)
            {
                Startup.OnBundleDownloadCompleteDelegate();
            }
        }

        public static void TriggerOnBeginStartupDownloads()
        {
            if (Startup.OnBeginStartupDownloadsDelegate != null)
            {
                Startup.OnBeginStartupDownloadsDelegate();
            }
        }

        public static void TriggerRequestToLoadGame()
        {
            if (Startup.OnRequestToLoadGame != null)
            {
                Startup.OnRequestToLoadGame();
            }
        }

        public enum ConnectivityIssueType
        {
            NoneOrResolved,
            NoInternet,
            PlatformNotAvailable
        }
        public delegate void ResetErrorInfo();

        public delegate void DownloadErrorInfo(DownloadIssueType issue);
        /// <summary>
        /// Value passed to DownloadErrorInfo handlers. AssetBundleManager.CheckErrors picks offline
        /// or unknown from a failed request's error text, and its other call sites pick a value for
        /// the stage that failed.
        /// </summary>
        public enum DownloadIssueType
        {
            no_error,
            offline,
            version_incomplete,
            bundle_version_not_found,
            bundle_version_json_failed,
            asset_failed,
            master_session_failed,
            master_id_failed,
            instance_account_failed,
            instance_session_failed,
            create_account_failed,
            master_account_failed,
            create_master_account_failed,
            registration_failed,
            login_failed,
            static_sync_failed,
            static_buff_failed,
            sync_failed,
            static_grid_failed,
            grid_failed,
            timeout,
            unknown
        }

        /// <summary>
        /// Parameterless signature used by both the begin-downloads and the load-game events.
        /// </summary>
        public delegate void SimpleEvent();
        public delegate void BundleDownloadComplete();
    }
}
