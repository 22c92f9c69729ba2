/*
 * Asks the accounts service for the instance accounts belonging to the master id and turns the
 * OnGetInstanceAccountsRequestCompleted reply into this node's state. A failure writes the area,
 * the type instance_account_failed, the code and the message to the blackboard. Whatever the
 * outcome, the handler unhooks the events before returning.
 */
using Accounts = Belvevik.Kotr.Events.Accounts;
using DownloadIssueType = Belvevik.Kotr.Events.Startup.DownloadIssueType;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class GetInstanceAccountNameBehaviourTreeNode : RetryableNetworkNode
    {
        public GetInstanceAccountNameBehaviourTreeNode(DynamicLoadingNGUIMediator manager) 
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
                _manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.instance_account_failed);
                _manager.SetBlackboardValue("load_error_subtype", null, Code);
                _manager.SetBlackboardValue("load_error_message", null, Message);

                // Code 12 alone is treated as final and becomes completed_failed_dont_retry; code
                // 16, for example, stays completed_failed here, unlike in the master-id node.
                if (Code == 12)
                {
                    _state = InnerState.completed_failed_dont_retry;
                }
            }

            UnregisterEvents();
        }

        protected override void RegisterChildEvents()
        {
            // Removing before adding avoids a second subscription when registration repeats.
            Accounts.OnGetInstanceAccountsRequestCompleted -= HandleChildCallback;
            Accounts.OnGetInstanceAccountsRequestCompleted += HandleChildCallback;
        }

        protected override void UnregisterChildEvents()
        {
            Accounts.OnGetInstanceAccountsRequestCompleted -= HandleChildCallback;
        }

        protected override void MakeRequest()
        {
            _manager.GetAccountsService().GetInstanceAccountsFromMasterId();
        }
    }
}
