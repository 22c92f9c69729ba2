/*
 * Supplies account details without any social sign-in. On its first update it stores generic
 * mobile credentials built from the device's unique identifier, with an empty name, login source
 * android and a password from CreateEncriptedPass of that same identifier, with zero passed for
 * the numeric argument. Because that call marks detection done at once, the first InnerUpdate sets
 * both load_show_new_if_no_master_session and load_account_selected and returns SUCCESS.
 */
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using UnityEngine;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class EditorAccountDetailsBehaviourTreeNode : WaitForAccountDetailsBehaviourTreeNode  
    {
        public EditorAccountDetailsBehaviourTreeNode(DynamicLoadingNGUIMediator manager, float socialTimeout)
            : base(manager, socialTimeout)
        {
        }

        private void RetrieveAppLoginCredentials()
        {
            _manager.AccountInfo.SetGenericCredentialsForMobile(SystemInfo.deviceUniqueIdentifier,
                                    0,
                                    string.Empty,
                                    GetChannelAquisitionPartnerName(),
                                    GetPublishChannelName(),
                                    GetChannelAquisitionPartnerID(),
                                    CreateEncriptedPass(SystemInfo.deviceUniqueIdentifier),
                                    GetClientPlatformIDForDigitPlatformAPI(), Model.Platform.UserAccount.LoginSources.android);
            _AccountDetectionDone = true;

        }

        protected override BehaviourState InnerUpdate()
        {
            if (!_AccountDetectionInProgress)
            {
                // Set before the credentials call so that later updates skip this block and never
                // store the credentials a second time.
                _AccountDetectionInProgress = true;
                RetrieveAppLoginCredentials();
                _manager.SetBlackboardValue("load_show_new_if_no_master_session", null, true);
            }

            if (!_AccountDetectionDone)
            {
                return BehaviourState.BTN_RUNNING;
            }

            _manager.SetBlackboardValue("load_account_selected", null, true);

            return BehaviourState.BTN_SUCCESS;
        }

        protected override void InnerReset()
        {
        }
    }
}
