/*
 * Runs the social sign-in step of loading and reports its result only through blackboard flags.
 * Update clears the cloud-account flags and activates the Google Play Games platform once per
 * client. It then records success at once if the local user is already authenticated, or records
 * failure if the user opted out of the prompt. Otherwise it starts asynchronous authentication,
 * and ProcessSocialAuthentication writes the result later. Update returns success on its first
 * tick even while authentication is still pending.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree 
{
	public class InitSocialLoginBehaviourTreeNode : IBehaviourTreeNode 
	{
		/// <summary>
		/// Owner of the blackboard that every outcome flag of this node is written to.
		/// </summary>
		private IBehaviourTreeManager _manager;
		
		public InitSocialLoginBehaviourTreeNode(IBehaviourTreeManager manager) {
			_manager = manager;
		}
		
		public BehaviourState Update() 
		{
			Logger.LogUi(LogLevel.DEBUG, "Doing Cloud Account Detection");
			
			// Cleared on each run so that cloud results from an earlier pass are not left on the
			// blackboard.
			_manager.SetBlackboardValue("load_is_existing_account", null, false);
			_manager.SetBlackboardValue("load_cloud_has_account_data", null, false);

			// Activation is recorded on the client singleton, so the platform is activated at most
			// once per client even when this node runs again.
			if(!ClientSingleton.Instance.GooglePlayActivated) {
				GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
				GooglePlayGames.PlayGamesPlatform.Activate();
				ClientSingleton.Instance.GooglePlayActivated = true;				
			}
		
			if(!Social.localUser.authenticated) {
				// DontTryGoogleAuth is 1 after the user cancelled a sign-in in
				// ProcessSocialAuthentication. In that case no prompt is shown, and social login
				// is reported as completed but not successful.
				if(PlayerPrefs.GetInt("DontTryGoogleAuth" ,0) == 1) {
					_manager.SetBlackboardValue("load_social_successful", null, false);
					_manager.SetBlackboardValue("load_social_completed", null, true);
				}
				else {
					// The completion flags are written later by the callback, so
					// load_social_completed keeps its previous value until authentication
					// finishes.
					Social.localUser.Authenticate(ProcessSocialAuthentication);
				}
			}
			else {
				_manager.SetBlackboardValue("load_social_successful", null, true);
				_manager.SetBlackboardValue("load_social_completed", null, true);
			}
			
			// Set on every path, including a pending authentication, so started and completed are
			// separate signals. ResetState clears this flag again.
			_manager.SetBlackboardValue("load_social_started", null, true);
			return BehaviourState.BTN_SUCCESS;
		}
		
		public void ResetState() {
			_manager.SetBlackboardValue("load_social_started", null, false);
		}
		
		private void OniCloudInitized() {
			_manager.SetBlackboardValue("load_cloud_available", null, true);
			iCloudManager.instance.requestDataForKey("KotR-ic-HasLoginData");
		}
		
		private void OnICloudInitFailed() {
			_manager.SetBlackboardValue("load_cloud_available", null, false);
			_manager.SetBlackboardValue("load_cloud_finished", null, true);
		}
		
		/// <summary>
		/// A non-empty value for the login-data key marks that the cloud holds account data. Empty
		/// data or any other key leaves that flag false, but the cloud check is marked finished
		/// either way.
		/// </summary>
		public void OnReceiveICloudData(CEvent e) {
			iCloudData data = e.data as iCloudData;
			if(!data.IsEmpty) {
				switch(data.key) {
					case "KotR-ic-HasLoginData":
						_manager.SetBlackboardValue("load_cloud_has_account_data", null, true);
						break;
					default:
						break;
				}
			}
			_manager.SetBlackboardValue("load_cloud_finished", null, true);
		}
		
		public void ProcessSocialAuthentication(bool success) {
			// A cancelled sign-in sets the opt-out so later runs skip the prompt. The cast relies
			// on the Google Play platform that Update activates.
			if(((GooglePlayGames.PlayGamesPlatform)Social.Active).DidUserCancelLastSigninAttempt()) {
				PlayerPrefs.SetInt("DontTryGoogleAuth", 1);
				PlayerPrefs.Save();
			}
			
			// The callback's result and the local user's state must both show success. A
			// successful sign-in clears the opt-out even if the cancel check above has just set
			// it.
			if(success && Social.localUser.authenticated) {
				PlayerPrefs.SetInt("DontTryGoogleAuth" , 0);
				PlayerPrefs.Save();				
				
				_manager.SetBlackboardValue("load_social_successful", null, success);
				_manager.SetBlackboardValue("load_social_completed", null, true);
			}
			else {
				_manager.SetBlackboardValue("load_social_successful", null, false);
				_manager.SetBlackboardValue("load_social_completed", null, true);
			}
		}
	}
}
