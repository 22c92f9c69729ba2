/*
 * Derives whether a master session exists from the account info's MasterSessionId, where null or
 * empty counts as none. It publishes the result as load_has_master_session and reports the user to
 * metrics as returning or new to match. It finishes in a single tick and keeps no state, so
 * ResetState has nothing to clear.
 */
using UnityEngine;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View;
using Belvevik.Kotr.View.DynamicLoading;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree 
{
	public class IsMasterSessionAvailableBehaviourTreeNode : IBehaviourTreeNode 
	{
		private DynamicLoadingNGUIMediator _manager;
		
		public IsMasterSessionAvailableBehaviourTreeNode(DynamicLoadingNGUIMediator manager) {
			_manager = manager;
		}
		
		public BehaviourState Update() 
		{
			var hasMasterSession = !string.IsNullOrEmpty(_manager.AccountInfo.MasterSessionId);
			_manager.SetBlackboardValue("load_has_master_session", null, hasMasterSession);
		
			ClientSingleton.Instance.MetricsManager.SetFTEStatus(hasMasterSession ? MetricsManager.FTEState.ReturningUser : MetricsManager.FTEState.NewAccount);

			return BehaviourState.BTN_SUCCESS;
		}
		
		public void ResetState() {
		}
	}
}
