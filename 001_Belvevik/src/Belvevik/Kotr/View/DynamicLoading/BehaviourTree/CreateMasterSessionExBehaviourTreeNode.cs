/*
 * Requests a master session through the accounts service's CreateMasterSessionEx and maps the
 * OnMasterSessionExRequestCompleted reply onto this node's state. On failure the code and message
 * are written to the blackboard under the account-detection error area, and then the events are
 * unhooked. Success only changes the state.
 */
using Accounts = Belvevik.Kotr.Events.Accounts;
using DownloadIssueType = Belvevik.Kotr.Events.Startup.DownloadIssueType;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class CreateMasterSessionExBehaviourTreeNode : RetryableNetworkNode
    {
        public CreateMasterSessionExBehaviourTreeNode(DynamicLoadingNGUIMediator manager) 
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
                _manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.master_session_failed);
                _manager.SetBlackboardValue("load_error_subtype", null, Code);
                _manager.SetBlackboardValue("load_error_message", null, Message);

                // Codes 11, 12, 14 and 20 end in completed_failed_dont_retry; any other failing
                // code, such as 13, stays completed_failed.
                switch (Code)
                {
                    case 11:
                    case 12:
                    case 14:
                    case 20:
                        _state = InnerState.completed_failed_dont_retry;
                        break;

                    default:
                        break;
                }
            }

            // This runs after every reply, success or failure, so a later reply does not reach
            // this node until the events are registered again.
            UnregisterEvents();
        }

        protected override void RegisterChildEvents()
        {
            // Removing before adding keeps a single handler even if registration runs again.
            Accounts.OnMasterSessionExRequestCompleted -= HandleChildCallback;
            Accounts.OnMasterSessionExRequestCompleted += HandleChildCallback;
        }

        protected override void UnregisterChildEvents()
        {
            Accounts.OnMasterSessionExRequestCompleted -= HandleChildCallback;
        }

        protected override void MakeRequest()
        {
            _manager.GetAccountsService().CreateMasterSessionEx();
        }
    }
}
