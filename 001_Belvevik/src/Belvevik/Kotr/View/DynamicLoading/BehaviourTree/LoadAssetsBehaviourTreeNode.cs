/*
 * Starts client asset loading once, then returns running on each tick until the UI model's
 * ClientConfig is present. On that tick it sets progress to 95 percent and sends an asset-loading
 * funnel event for first-time users.
 */
using UnityEngine;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility.BehaviourTree;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree 
{
	public class LoadAssetsBehaviourTreeNode : IBehaviourTreeNode 
	{
		/// <summary>
		/// ResetState clears this flag, so a reset before the config arrives makes the next Update
		/// call LoadAssets again.
		/// </summary>
		private bool _loadStarted = false;
		private DynamicLoadingNGUIMediator _manager;
		
		public LoadAssetsBehaviourTreeNode(DynamicLoadingNGUIMediator manager) {
			_manager = manager;
		}
		
		public BehaviourState Update() 
		{
			if(!_loadStarted) {
				ClientSingleton.Instance.LoadAssets();
				_loadStarted = true;
			}
			
			if(ClientSingleton.Instance.UiModel.ClientConfig == null) {
				return BehaviourState.BTN_RUNNING;
			}	
			
			_manager.SetPercentageComplete(0.95f); 
			
			if(ClientSingleton.Instance.MetricsManager.IsFTE()) {
				ClientSingleton.Instance.MetricsManager.SendFunnelEvent("fte_p02", "assetloading_completed");
			}
			
			return BehaviourState.BTN_SUCCESS;
		}
		
		public void ResetState() {
			_loadStarted = false;
		}
	}
}
