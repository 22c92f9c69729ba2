using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Lumberjack;
using GooglePlayGames;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    /// <summary>
    /// Android login step: picks Google Play credentials when sign-in produced a token, otherwise
    /// falls back to a device guest account.
    /// </summary>
    public class AndroidAccountDetailsBehaviourTreeNode : WaitForAccountDetailsBehaviourTreeNode  
    {
        private bool _userInteractionRequired;
        private bool _retryAttempted;

        public AndroidAccountDetailsBehaviourTreeNode(DynamicLoadingNGUIMediator manager, float socialTimeout)
            : base(manager, socialTimeout)
        {
        }

        private void RetrieveAppLoginCredentials()
        {
            //check if we already have a logindata then we can just return.
            if (PlayerPrefs.HasKey("KotR-pp-HasLoginData"))
            {
                //do nothing, player already has logindatad and should be logged in.
                return;
            }
            
            bool useGuestPlayer = false;

            // Both the stored sign-in result and the live platform state must agree before the
            // Google path is taken.
            if (_SocialAuthenticateSuccess && Social.localUser.authenticated)
            {
                // This one user name is routed to the guest account instead of the Google
                // credentials.
                if (!Social.localUser.userName.ToLower().Equals("lerpz"))
                {
                    string preffix = CreateEncriptedPass(Social.localUser.id);

                    string encriptedPass = preffix;

                    //Get ticket
                    //There can't be any UI interaction from the native side without explicit permissions from the user
                    if (!_userInteractionRequired)
                    {
                        // Passing false keeps the native side from showing any UI; a missing token
                        // then sets the interaction flag below.
                        encriptedPass = CrossComs.GetAndroidGooglePlusToken( Social.localUser.userName, ((PlayGamesPlatform)Social.Active).GetAPIClient(), false );
                    }
                    else
                    {
                        // Second pass after the interaction flag was set: takes the token obtained
                        // after the native sign-in screen returned.
                        encriptedPass = CrossComs.GetRetriedToken();
                    }

                    //if token couldn't be retrieved, maybe we need to spawn another activity (google play game login UI) for access
                    if (string.IsNullOrEmpty(encriptedPass))
                    {
                        // Needing interaction is not a failure yet; detection stays open and
                        // InnerUpdate calls back here once the auth intent returns.
                        if (CrossComs.CheckIfUserInteractionRequired() == true)
                        {
                            _userInteractionRequired = true;
                        }
                        else
                        {
                            useGuestPlayer = true;
                        }

                        // If the intent has already come back and there is still no token, the
                        // retry gave nothing, so fall back to guest.
                        if (CrossComs.CheckIfUserInteractionRequired() == true && CrossComs.CheckIfAuthCodeIntentReturned() == true)
                        {
                            useGuestPlayer = true;
                        }
                    }
                    else
                    {
                        //we have a googleplus player with an accesstoken (theticket), lets see if we can authenticate our player to KotR
                        _manager.AccountInfo.SetGooglePlusCredentials(
                            Social.localUser.id,
                            0,
                            Social.localUser.userName,
                            GetChannelAquisitionPartnerName(),
                            GetPublishChannelName(),
                            GetChannelAquisitionPartnerID(),
                            encriptedPass,
                            GetClientPlatformIDForDigitPlatformAPI());

                        _AccountDetectionDone = true;
                    }
                }
                else
                {
                    //username is lerpz -> use guestuser to be able to check trial install funnel.
                    useGuestPlayer = true;
                }
            }
            else
            {
                //Account doesn't exist -- lets try one last time, let's wait a little bit 
                if(_retryAttempted || PlayerPrefs.GetInt("DontTryGoogleAuth", 0) == 1)
                {
                    //lets just create a guest user
                    useGuestPlayer = true;
                }
                else
                {
                    //set a flag so we only do one retry.
                    _retryAttempted = true;

                    //save status as we don't want to set this state yet as we retry.
                    _manager.SetBlackboardValue("load_social_successful", null, false);
                    _manager.SetBlackboardValue("load_social_completed", null, false);
                    // Clearing this lets InnerUpdate run detection again after
                    // ProcessSocialAuthentication reports the new result.
                    _AccountDetectionInProgress = false;                        

                    useGuestPlayer = false;
                    Social.localUser.Authenticate(ProcessSocialAuthentication);
                }
        
            }

            // Guest accounts use the device id both as login name and as the seed for the
            // password.
            if(useGuestPlayer)
            {
                _manager.AccountInfo.SetGenericCredentialsForMobile(SystemInfo.deviceUniqueIdentifier,
                            0,
                            string.Empty,
                            GetChannelAquisitionPartnerName(),
                            GetPublishChannelName(),
                            GetChannelAquisitionPartnerID(),
                            CreateEncriptedPass(SystemInfo.deviceUniqueIdentifier),
                            GetClientPlatformIDForDigitPlatformAPI(), Belvevik.Kotr.Model.Platform.UserAccount.LoginSources.android);
                _AccountDetectionDone = true;
            }
        }

        /// <summary>
        /// Callback of the sign-in request; writes the blackboard flags that the social step reads.
        /// </summary>
        public void ProcessSocialAuthentication(bool success)
        {
            //in many cases a game is canceled, if we have a langauge activity or a permisions activity, save a flag and dont try again.
            if(((PlayGamesPlatform)Social.Active).DidUserCancelLastSigninAttempt())
            {
                // A cancelled sign-in is remembered across launches so later starts go straight to
                // guest.
                PlayerPrefs.SetInt("DontTryGoogleAuth", 1);
                PlayerPrefs.Save();
            }
            
            if (success && Social.localUser.authenticated)
            {
                // A successful sign-in clears the opt-out so a later cancel-then-success cycle is
                // not stuck on guest.
                PlayerPrefs.SetInt("DontTryGoogleAuth", 0);
                PlayerPrefs.Save();

                _manager.SetBlackboardValue("load_social_successful", null, success);
                _manager.SetBlackboardValue("load_social_completed", null, true);
            }
            else
            {
                _manager.SetBlackboardValue("load_social_successful", null, false);
                _manager.SetBlackboardValue("load_social_completed", null, true);
            }

        }

        protected override BehaviourState InnerUpdate()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (!_AccountDetectionInProgress)
                {
                    // Detection waits until the social authentication step has finished, whatever
                    // its outcome.
                    _AccountDetectionInProgress = _SocialAuthenticateDone;

                    if (_AccountDetectionInProgress)
                    {                        
                        _manager.SetBlackboardValue("load_show_new_if_no_master_session", null, true);
                        RetrieveAppLoginCredentials();
                    }
                }

                if (!_AccountDetectionDone)
                {
                    //if social aut failed we might have to do one final retry                    
                    if (_userInteractionRequired == true && CrossComs.CheckIfAuthCodeIntentReturned() == true)
                    {
                        Logger.LogUi(LogLevel.DEBUG, string.Format("Retrying google auth now we should have key back"));
                        RetrieveAppLoginCredentials();
                    }

                    return BehaviourState.BTN_RUNNING;
                }

                _manager.SetBlackboardValue("load_account_selected", null, true);

                return BehaviourState.BTN_SUCCESS;
            }


            // On any other platform this node succeeds at once without choosing an account.
            return BehaviourState.BTN_SUCCESS;
        }

        protected override void InnerReset()
        {
        }
    }
}
