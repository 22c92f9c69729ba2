/*
 * Starts a download for every bundle the asset bundle manager marks as dirty, starting new
 * requests only while fewer than two are ongoing. It reports success once as many completion
 * events have arrived as there are dirty bundles. The first Update snapshots the dirty set and
 * subscribes to the startup download events. Later updates start the next bundles, push the
 * manager's percentage to the mediator and compare the completion count. Any error event other
 * than no_error is passed to the mediator and detaches both handlers.
 */
using DownloadIssueType = Belvevik.Kotr.Events.Startup.DownloadIssueType;
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    
    public class DownloadAssetBundlesBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
       
        private bool _started = false;
        /// <summary>
        /// Keys and specs are copied from the same dictionary, whose Keys and Values enumerate in
        /// matching order, so index i in both arrays describes one bundle.
        /// </summary>
        private string[] _dirtyKeys;
        private BundlesDescriptor.BundleSpec[] _dirtySpecs;
        /// <summary>
        /// Next bundle to start; it survives across updates so throttled starts resume where they
        /// stopped.
        /// </summary>
        private int _bundleIndex;
        private AssetBundleManager _assetManager;
        private Dictionary<string, BundlesDescriptor.BundleSpec> _dirtyBundles = new Dictionary<string, BundlesDescriptor.BundleSpec>();

        private int _bundlesCompleted;

        public DownloadAssetBundlesBehaviourTreeNode (DynamicLoadingNGUIMediator manager)
            
        {
            _manager = manager;
            _assetManager = ClientSingleton.Instance.AssetBundleManager;
        }

        ~DownloadAssetBundlesBehaviourTreeNode()
        {
            Belvevik.Kotr.Events.Startup.OnDownloadErrorInfo -= HandleOnDownloadErrorInfo;
            Belvevik.Kotr.Events.Startup.OnBundleDownloadComplete -= HandleOnBundleDownloadComplete;
        }

        public BehaviourState Update()
        {

            if (!_started)
            {
                _dirtyBundles = _assetManager.DirtyBundles;
                _dirtyKeys = new string[_dirtyBundles.Count];
                _dirtySpecs = new BundlesDescriptor.BundleSpec[_dirtyBundles.Count];
                _dirtyBundles.Keys.CopyTo(_dirtyKeys, 0);
                _dirtyBundles.Values.CopyTo(_dirtySpecs, 0);
                _bundleIndex = 0;
                _bundlesCompleted = 0;
                _started = true;

                Belvevik.Kotr.Events.Startup.OnDownloadErrorInfo -= HandleOnDownloadErrorInfo;
                Belvevik.Kotr.Events.Startup.OnDownloadErrorInfo += HandleOnDownloadErrorInfo;
                Belvevik.Kotr.Events.Startup.OnBundleDownloadComplete -= HandleOnBundleDownloadComplete;
                Belvevik.Kotr.Events.Startup.OnBundleDownloadComplete += HandleOnBundleDownloadComplete;

            }

            // Example: with five dirty bundles, if RequestsOngoing reaches 2 after two starts,
            // Update returns RUNNING with _bundleIndex at 2 and starts the third bundle on a later
            // tick.
            while (_bundleIndex < _dirtyBundles.Count)
            {
                if (_assetManager.RequestsOngoing >= 2)
                {
                    _manager.SetPercentageComplete(_assetManager.PercentageComplete);
                    return BehaviourState.BTN_RUNNING;
                }

                _assetManager.DynamicLoadBundle(_dirtyKeys[_bundleIndex], _dirtySpecs[_bundleIndex]);
                _bundleIndex++;
            }

            //signal that all bundles should be have started asset donwload
            _assetManager.AllDownloadsStarted = true;

            // With no dirty bundles the loop is skipped and 0 equals 0, so the first update
            // succeeds at once.
            if (_bundlesCompleted == _dirtyBundles.Count)
            {
                Belvevik.Kotr.Events.Startup.OnDownloadErrorInfo -= HandleOnDownloadErrorInfo;
                Belvevik.Kotr.Events.Startup.OnBundleDownloadComplete -= HandleOnBundleDownloadComplete;

                if(ClientSingleton.Instance.MetricsManager.IsFTE())
                {
                    ClientSingleton.Instance.MetricsManager.SendFunnelEvent("fte_p02", "asset_bundles_done");
                }
                _manager.SetBlackboardValue("load_asset_manager_done", null, true);
                return BehaviourState.BTN_SUCCESS;
            }
            else
            {            
                _manager.SetPercentageComplete(_assetManager.PercentageComplete);
            }

            return BehaviourState.BTN_RUNNING;
        }

        private void HandleOnBundleDownloadComplete()
        {
            _bundlesCompleted++;
        }

        private void HandleOnDownloadErrorInfo(DownloadIssueType issue)
        {
            if (issue != DownloadIssueType.no_error)
            {
                _manager.NotifyError(DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_BUNDLES, issue);

                // After an error both handlers are detached, so further completions are not
                // counted. Update then keeps returning RUNNING unless the count was already
                // reached; ResetState lets the next Update snapshot and subscribe again.
                Belvevik.Kotr.Events.Startup.OnDownloadErrorInfo -= HandleOnDownloadErrorInfo;
                Belvevik.Kotr.Events.Startup.OnBundleDownloadComplete -= HandleOnBundleDownloadComplete;
            }
        }

        public void ResetState()
        {
            _dirtyBundles.Clear();
            _started = false;
            _bundlesCompleted = 0;
        }
    }
}
