/*
 * Creates a new mobile account through the accounts service's CreateNewAccount and records the
 * OnCreateMobileAccountComplete reply as this node's state. No failure code is singled out here,
 * so every failure ends as completed_failed. Success writes nothing to the blackboard.
 */
using Accounts = Belvevik.Kotr.Events.Accounts;
using DownloadIssueType = Belvevik.Kotr.Events.Startup.DownloadIssueType;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class CreateNewMobileAccountBehaviourTreeNode : RetryableNetworkNode
    {
        public CreateNewMobileAccountBehaviourTreeNode(DynamicLoadingNGUIMediator manager) 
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
                // The four error keys are filled together: area account detection, type
                // create_account_failed, the reply code as subtype, and its message.
                _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
                _manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.create_account_failed);
                _manager.SetBlackboardValue("load_error_subtype", null, Code);
                _manager.SetBlackboardValue("load_error_message", null, Message);
            }

            UnregisterEvents();
        }

        protected override void RegisterChildEvents()
        {
            // Removed first so that a repeated registration leaves a single handler.
            Accounts.OnCreateMobileAccountComplete -= HandleChildCallback;
            Accounts.OnCreateMobileAccountComplete += HandleChildCallback;
        }

        protected override void UnregisterChildEvents()
        {
            Accounts.OnCreateMobileAccountComplete -= HandleChildCallback;
        }

        protected override void MakeRequest()
        {
            _manager.GetAccountsService().CreateNewAccount();
        }
    }
}
