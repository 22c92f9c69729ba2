using UnityEngine;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Utility.BehaviourTree;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree 
{
	public class SaveEmailAndPasswordToPlayerPrefsBehaviourTreeNode : IBehaviourTreeNode 
	{
		private DynamicLoadingNGUIMediator _manager;
		
		public SaveEmailAndPasswordToPlayerPrefsBehaviourTreeNode(DynamicLoadingNGUIMediator manager) {
			_manager = manager;
		}
		
		public BehaviourState Update() 
		{
			PlayerPrefs.SetString("username", _manager.AccountInfo.EMail);
			// The password is not kept on the device; one kept by an earlier run is removed.
			PlayerPrefs.DeleteKey("password");
			
			return BehaviourState.BTN_SUCCESS;
		}
		
		public void ResetState() {
		}
	}
}
