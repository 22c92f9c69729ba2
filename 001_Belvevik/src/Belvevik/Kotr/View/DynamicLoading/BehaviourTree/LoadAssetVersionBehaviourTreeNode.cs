/*
 * Starts the asset version fetch on the first update and forwards any download error to the
 * mediator as a version-area error. It succeeds once AssetBundleManager reports the version
 * fetched.
 */
using System;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Services;
namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
	public class LoadAssetVersionBehaviourTreeNode : IBehaviourTreeNode
	{
		private DynamicLoadingNGUIMediator	_manager;
		private Boolean 					_started;
		private AssetBundleManager 			_assetManager;

		public LoadAssetVersionBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
		{
			_manager = manager;
			_assetManager = ClientSingleton.Instance.AssetBundleManager;
		}

		public BehaviourState Update()
		{
			if (!_started)
			{		
				_started = true;
				// Subscribed before InitGetVersion so that an error raised during that call is
				// still caught.
				Belvevik.Kotr.Events.Startup.OnDownloadErrorInfo += HandleDownloadErrorInfo;
				_manager.SetPercentageComplete(.02f);
				_assetManager.InitGetVersion();
			}
			if (_assetManager.VersionFetched)
			{
				Belvevik.Kotr.Events.Startup.OnDownloadErrorInfo -= HandleDownloadErrorInfo;
				return BehaviourState.BTN_SUCCESS;
			}
			return BehaviourState.BTN_RUNNING;
		}

		private void HandleDownloadErrorInfo (Belvevik.Kotr.Events.Startup.DownloadIssueType issue)
		{
			if(issue != Belvevik.Kotr.Events.Startup.DownloadIssueType.no_error)
			{
				_manager.NotifyError(DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_VERSION, issue);
			}
			// Unsubscribes after the first event, including no_error, so later errors are not
			// reported.
			Belvevik.Kotr.Events.Startup.OnDownloadErrorInfo -= HandleDownloadErrorInfo;
		}

		public void ResetState()
		{
			// Clearing only this flag makes the next Update subscribe again and call
			// InitGetVersion again.
			_started = false;
		}
	}
}
