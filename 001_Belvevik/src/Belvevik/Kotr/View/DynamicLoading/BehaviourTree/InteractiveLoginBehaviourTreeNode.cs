/*
 * Handles one tick of the interactive login stage. Each tick reads the mediator's current UI state
 * and picks a new target state from the first set button flag on the blackboard. For manual login
 * or account creation, it fills the account info from the typed fields. It then clears every
 * button flag, so each click is handled once. The node returns running until a button that moves
 * login forward is seen; after that it returns success and marks load_interactive_done.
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
	public class InteractiveLoginBehaviourTreeNode : IBehaviourTreeNode 
	{
		/// <summary>
		/// The mediator exposes the blackboard, the UI state and the account info.
		/// </summary>
		private DynamicLoadingNGUIMediator _manager;
		/// <summary>
		/// Once a button that moves login forward has been seen, this latches, and every later
		/// Update returns success until ResetState clears it.
		/// </summary>
		private bool _returnSuccess = false;
		
		public InteractiveLoginBehaviourTreeNode(DynamicLoadingNGUIMediator manager) {
			_manager = manager;
		}

		public BehaviourState Update() 
		{		
			var targetUIState = _manager.CurrentUIState;
			var checkState = true;
			// While the UI is finding an account or loading assets, this node does not change the
			// UI state. Button flags are still read and cleared in these states.
			if(targetUIState == DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_FINDING_ACCOUNT ||
				targetUIState == DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_ASSET_LOADING
			) {
				checkState = false;
			}
			
			
			if(targetUIState == DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_LOGIN_CONTINUE) {
				// The continue label shows the stored user name, or a localized fallback when the
				// name is null or empty.
				_manager.SetStatusText( string.IsNullOrEmpty(_manager.AccountInfo.UserName) ? L10NUtils.Localize("register_continue_button") : _manager.AccountInfo.UserName );
			}
						
			
			// The flags are checked in this order and only the first set one is acted on. Each
			// cast requires the flag to hold a bool.
			if((bool)_manager.GetValueFromBlackboard("load_continue_clicked")) {
				targetUIState = DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_LOGGING_IN;				
				_returnSuccess = true;
			}
			else if((bool)_manager.GetValueFromBlackboard("load_new_clicked")) {
				targetUIState = DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_LOGGING_IN;				
				_returnSuccess = true;
			}
			else if((bool)_manager.GetValueFromBlackboard("load_accounts_clicked_key")) {
				// Opening the account screens changes the UI but does not finish the node, so it
				// keeps returning running.
				targetUIState = DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_MANUAL_ACCOUNT_HANDLING_LOGIN;
			}
			else if((bool)_manager.GetValueFromBlackboard("load_login_clicked_key")) {
				// Manual login clears the interactive-stage and master-session flags. It also
				// forces the master session, master id and instance account checks to run again,
				// so the flow goes back to finding the account with the typed credentials.
				_manager.SetBlackboardValue("load_pre_interactive_done", null, false);
				_manager.SetBlackboardValue("skip_interactive_stage", null, true);
				_manager.SetBlackboardValue("load_interactive_done", null, false);
				_manager.SetBlackboardValue("load_has_master_session", null, false);
				
				_manager.SetBlackboardValue("load_force_reset_master_session_check", null, true);
				_manager.SetBlackboardValue("load_force_reset_master_id_check", null, true);
				_manager.SetBlackboardValue("load_force_reset_instance_account_check", null, true);
				
				targetUIState = DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_FINDING_ACCOUNT;								
				_manager.AccountInfo.ResetAccountData();
				// The typed e-mail is stored both as EMail and as ExtraUserName.
				_manager.AccountInfo.EMail = _manager.AccountInfo.ExtraUserName = (string)_manager.GetValueFromBlackboard("load_manual_email_key");
				_manager.AccountInfo.Password = (string)_manager.GetValueFromBlackboard("load_manual_password_key");
				_manager.AccountInfo.InstanceId = 0;
				_returnSuccess = true;
			}
			else if((bool)_manager.GetValueFromBlackboard("load_create_account_clicked")) {
				// Account creation resets the same flags as manual login, but fills the user name,
				// password and e-mail from the registration fields.
				_manager.SetBlackboardValue("load_pre_interactive_done", null, false);
				_manager.SetBlackboardValue("skip_interactive_stage", null, true);
				_manager.SetBlackboardValue("load_interactive_done", null, false);
				_manager.SetBlackboardValue("load_has_master_session", null, false);
				
				_manager.SetBlackboardValue("load_force_reset_master_session_check", null, true);
				_manager.SetBlackboardValue("load_force_reset_master_id_check", null, true);
				_manager.SetBlackboardValue("load_force_reset_instance_account_check", null, true);
	
				targetUIState = DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_FINDING_ACCOUNT;
				
				_manager.AccountInfo.ResetAccountData();
				_manager.AccountInfo.UserName = (string)_manager.GetValueFromBlackboard("load_manual_username_key");
				_manager.AccountInfo.Password = (string)_manager.GetValueFromBlackboard("load_manual_password_key");
				_manager.AccountInfo.EMail = (string)_manager.GetValueFromBlackboard("load_manual_email_key");
				_manager.AccountInfo.InstanceId = 0;
				_returnSuccess = true;
			}
			else if((bool)_manager.GetValueFromBlackboard("load_open_register_clicked")) {
				targetUIState = DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_MANUAL_ACCOUNT_HANDLING_REGISTER;
			}
			
			// This is false only in the finding-account and asset-loading states, so a target
			// state picked there is not applied.
			if(checkState) {
				_manager.SetTargetUIState(targetUIState);
			}
			
			// Reset inputs
			_manager.SetBlackboardValue("load_continue_clicked", null, false);
			_manager.SetBlackboardValue("load_new_clicked", null, false);
			_manager.SetBlackboardValue("load_accounts_clicked_key", null, false);
			_manager.SetBlackboardValue("load_login_clicked_key", null, false);
			_manager.SetBlackboardValue("load_create_account_clicked", null, false);
			_manager.SetBlackboardValue("load_open_register_clicked", null, false);
			
			// load_interactive_done is set again on every tick that returns success, not only on
			// the first.
			if(_returnSuccess) {
				_manager.SetBlackboardValue("load_interactive_done", null, true);				
				return BehaviourState.BTN_SUCCESS;
			}
						
			return BehaviourState.BTN_RUNNING;
		}
		
		/// <summary>
		/// Only the latch is cleared; the UI state and the blackboard flags are left as they are.
		/// </summary>
		public void ResetState() {
			_returnSuccess = false;
		}
	}
}
