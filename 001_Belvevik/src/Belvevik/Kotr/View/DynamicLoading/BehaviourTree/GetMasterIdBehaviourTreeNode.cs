/*
 * Resolves the master id from the current master session through the accounts service and records
 * the OnGetMasterIdRequestCompleted reply as completed_ok or completed_failed. Failures put the
 * reply's code and message on the blackboard as a master_id_failed error in the account-detection
 * area.
 */
using Accounts = Belvevik.Kotr.Events.Accounts;
using DownloadIssueType = Belvevik.Kotr.Events.Startup.DownloadIssueType;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class GetMasterIdBehaviourTreeNode : RetryableNetworkNode
    {
        public GetMasterIdBehaviourTreeNode(DynamicLoadingNGUIMediator manager) 
            : base (manager)
        {
        }

        protected override void HandleChildCallback(bool success, int code, string msg)
        {
            _state = success ? InnerState.completed_ok : InnerState.completed_failed;
            Code = code;
            Message = msg;

            if (!success)
            {
                _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
                _manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.master_id_failed);
                _manager.SetBlackboardValue("load_error_subtype", null, Code);
                _manager.SetBlackboardValue("load_error_message", null, Message);

                // Code 16 is the only failing code marked completed_failed_dont_retry; any other
                // code keeps the plain failed state.
                if (Code == 16)
                {
                    _state = InnerState.completed_failed_dont_retry;
                }
            }

            // This runs for both outcomes, after the state and the blackboard have already been
            // written.
            UnregisterEvents();
        }

        protected override void RegisterChildEvents()
        {
            Accounts.OnGetMasterIdRequestCompleted -= HandleChildCallback;
            Accounts.OnGetMasterIdRequestCompleted += HandleChildCallback;
        }

        protected override void UnregisterChildEvents()
        {
            Accounts.OnGetMasterIdRequestCompleted -= HandleChildCallback;
        }

        protected override void MakeRequest()
        {
            _manager.GetAccountsService().GetMasterIdFromMasterSession();
        }
    }
}
