/*
 * Base node for account detection. Each tick it copies the social-login completion and success
 * flags from the mediator's blackboard into protected fields, then defers to InnerUpdate.
 * Subclasses override InnerUpdate, and the base version succeeds at once. It also gives subclasses
 * helpers for platform and channel identifiers and a salted SHA-1 hash of a string.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using System;
using System.Text;
using System.Security.Cryptography;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class WaitForAccountDetailsBehaviourTreeNode : IBehaviourTreeNode
    {
        protected DynamicLoadingNGUIMediator _manager;

        protected bool _AccountDetectionDone = false;
        protected bool _AccountDetectionInProgress = false;

        protected bool _SocialAuthenticateDone = false;
        protected bool _SocialAuthenticateSuccess = false;
        protected float _socialTimeout = 0.0f;
        
        private readonly string SelDuMer = "SALT_PLACEHOLDER";

        public WaitForAccountDetailsBehaviourTreeNode(DynamicLoadingNGUIMediator manager, float socialTimeout)
		{
            _manager = manager;
			_socialTimeout = socialTimeout;
		}

        protected string GetChannelAquisitionPartnerName()
        {
            return "privetor";
        }

        protected int GetChannelAquisitionPartnerID()
        {
            return 10;
        }

        protected Model.Platform.UserAccount.ClientPlatform GetClientPlatformIDForDigitPlatformAPI()
        {
            // Only iPhone and Android have their own values; every other platform, including
            // desktop and editor players, maps to DesktopBrowser.
            switch (UnityEngine.Application.platform)
            {
                case UnityEngine.RuntimePlatform.IPhonePlayer:
                    return Model.Platform.UserAccount.ClientPlatform.iOS;

                case UnityEngine.RuntimePlatform.Android:
                    return Model.Platform.UserAccount.ClientPlatform.GooglePlay;

                default:
                    return Model.Platform.UserAccount.ClientPlatform.DesktopBrowser;
            }
        }

        protected string GetPublishChannelName()
        {
            // Returns the Unity enum name, for example "Android" on an Android device.
            return UnityEngine.Application.platform.ToString();
        }

        public BehaviourState Update()
        {
            // Both blackboard keys must hold bools, because each result is cast straight to bool.
            _SocialAuthenticateDone = (bool)_manager.GetValueFromBlackboard("load_social_completed", null);
            _SocialAuthenticateSuccess = (bool)_manager.GetValueFromBlackboard("load_social_successful", null);

            return InnerUpdate();
        }

        public void ResetState()
        {
            InnerReset();
        }

        protected String CreateEncriptedPass(string input)
        {
            // The input comes first, then the salt field, then ComputeLeSel's string, and the
            // whole is UTF-8 encoded.
            byte[] data = Encoding.UTF8.GetBytes(input + SelDuMer + ComputeLeSel());

            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
            // SHA-1 gives 20 bytes, which BitConverter writes as dash-separated uppercase hex
            // pairs; removing the dashes leaves a 40-character string.
            return BitConverter.ToString(sha1.ComputeHash(data)).Replace("-", string.Empty);
        }

        private String ComputeLeSel()
        {
            return 150.ToString() + 9180.ToString();
        }

        protected virtual BehaviourState InnerUpdate()
        {
            return BehaviourState.BTN_SUCCESS;
        }

        protected virtual void InnerReset()
        {

        }
    }
}
