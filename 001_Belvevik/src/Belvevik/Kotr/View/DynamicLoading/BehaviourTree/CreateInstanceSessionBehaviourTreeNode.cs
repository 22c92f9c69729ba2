/*
 * Asks the accounts service to create an instance session and turns the
 * OnCreateInstanceSessionCompleted reply into this node's state. MakeRequest starts the call and
 * RegisterChildEvents hooks the reply. HandleChildCallback then records the result, writes either
 * the error details or the account-selected flag to the manager's blackboard, and unhooks the
 * events.
 */
using Accounts = Belvevik.Kotr.Events.Accounts;
using DownloadIssueType = Belvevik.Kotr.Events.Startup.DownloadIssueType;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class CreateInstanceSessionBehaviourTreeNode : RetryableNetworkNode
    {
        public CreateInstanceSessionBehaviourTreeNode(DynamicLoadingNGUIMediator manager) 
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
                _manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.instance_session_failed);
                _manager.SetBlackboardValue("load_error_subtype", null, Code);
                _manager.SetBlackboardValue("load_error_message", null, Message);

                // A failure with code 16 becomes completed_failed_dont_retry instead of
                // completed_failed; every other failing code keeps completed_failed.
                if (Code == 16)
                {
                    _state = InnerState.completed_failed_dont_retry;
                }
            }
            else
            {
                // Only this success path writes load_account_selected; a failure leaves whatever
                // value it already had.
                _manager.SetBlackboardValue("load_account_selected", null, true);
            }

            UnregisterEvents();
        }

        protected override void RegisterChildEvents()
        {
            // Removing before adding means a second registration does not leave the handler
            // attached twice.
            Accounts.OnCreateInstanceSessionCompleted -= HandleChildCallback;
            Accounts.OnCreateInstanceSessionCompleted += HandleChildCallback;
        }

        protected override void UnregisterChildEvents()
        {
            Accounts.OnCreateInstanceSessionCompleted -= HandleChildCallback;
        }

        protected override void MakeRequest()
        {
            _manager.GetAccountsService().CreateInstanceSession();
        }
    }
}
