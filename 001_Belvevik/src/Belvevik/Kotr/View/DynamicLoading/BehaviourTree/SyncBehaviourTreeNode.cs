using static Belvevik.Kotr.Events.Startup;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context.Events;


namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    class SyncBehaviourTreeNode: Belvevik.Kotr.View.Mediators.BaseMediator, IBehaviourTreeNode
    {
        protected enum InnerState { todo, waiting, completed_ok, completed_failed, completed_failed_dont_retry };
        protected InnerState _state = InnerState.todo;

        private Belvevik.Kotr.View.DynamicLoading.Mediators.DynamicLoadingNGUIMediator _manager;

        public SyncBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
            RegisterEvents();
        }

        private void HandleSyncResponse(Event evt)
        {
            SyncResponseEvent syncevt = (SyncResponseEvent)evt;

            // Error false counts as success. Otherwise the node fills the blackboard like a
            // generic sync failure with empty subtype and message, so Update returns BTN_FAILURE
            // and the request may be retried.
            if (syncevt.Error == false)
            {
                _state = InnerState.completed_ok;
                Logger.LogUi(LogLevel.DEBUG, "Player data loaded.");
                
                // The funnel event is sent only while the metrics manager reports IsFTE.
                if (ClientSingleton.Instance.MetricsManager.IsFTE())
                {
                    ClientSingleton.Instance.MetricsManager.SendFunnelEvent("fte_p02", "inital_sync_done");
                }
            }
            else
            {
                _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
                _manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.sync_failed);
                _manager.SetBlackboardValue("load_error_subtype", null, "");
                _manager.SetBlackboardValue("load_error_message", null, "");
                _state = InnerState.completed_failed;
            }
        }

        private void HandleErrorResponse(Event evt)
        {
            UnRegisterEvents(null);

            GenericErrorResponseEvent errorevt = (GenericErrorResponseEvent)evt;
            // If the error list is null or empty, the node has nothing to describe, so it falls
            // back to empty subtype and message. Otherwise only Errors[0] is used: its Code
            // becomes the subtype and its Type becomes the message.
            if (errorevt.Errors == null || errorevt.Errors.Count == 0)
            {
                _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
                _manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.sync_failed);
                _manager.SetBlackboardValue("load_error_subtype", null, "");
                _manager.SetBlackboardValue("load_error_message", null, "");
                _state = InnerState.completed_failed;
                return;
            }

            _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
            _manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.sync_failed);
            _manager.SetBlackboardValue("load_error_subtype", null, errorevt.Errors[0].Code);
            _manager.SetBlackboardValue("load_error_message", null, errorevt.Errors[0].Type);
            _state = InnerState.completed_failed;
        }

        private void HandleNetworkError(Event evt)
        {
            // UnRegisterEvents runs before the event is cast or read.
            UnRegisterEvents(null);

            NotificationEvent errorevt = (NotificationEvent)evt;
            _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
            // The type is offline rather than sync_failed, and the node ends in
            // completed_failed_dont_retry. Update then returns BTN_FAILURE_DONT_RETRY instead of
            // plain BTN_FAILURE.
            _manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.offline);
            _manager.SetBlackboardValue("load_error_subtype", null, "");
            _manager.SetBlackboardValue("load_error_message", null, errorevt.Notification.Message);
            _state = InnerState.completed_failed_dont_retry;
        }

        public BehaviourState Update()
        {
            switch (_state)
            {
                case InnerState.todo:
                    {
                        // Handlers are added before Dispatch so that a response delivered during
                        // the dispatch call is still caught.
                        AddContextHandler("SYNC_RESPONSE", HandleSyncResponse);
                        AddContextHandler("ERROR_RESPONSE", HandleErrorResponse);
                        AddContextHandler("NETWORK_ERROR", HandleNetworkError);

                        SyncEvent evt = new SyncEvent(true);
                        // _state becomes waiting before Dispatch. If a handler runs during the
                        // dispatch, its completed_ state is not overwritten by waiting afterwards.
                        _state = InnerState.waiting;
                        Dispatch(evt);
                    } return BehaviourState.BTN_RUNNING;

                case InnerState.waiting:
                    {
                        // The node keeps reporting running on every poll until one of the three
                        // handlers changes _state.
                        return BehaviourState.BTN_RUNNING;
                    }

                case InnerState.completed_ok:
                    {
                        // The progress is set to 0.6 on every Update while the node stays in
                        // completed_ok.
                        _manager.SetPercentageComplete(0.6f);
                        
                        return BehaviourState.BTN_SUCCESS;
                    }

                case InnerState.completed_failed:
                    {
                        return BehaviourState.BTN_FAILURE;
                    }

                case InnerState.completed_failed_dont_retry:
                    {
                        return BehaviourState.BTN_FAILURE_DONT_RETRY;
                    }
            }

            // Reached only when _state holds a value outside the five named cases, and treated as
            // an ordinary failure.
            return BehaviourState.BTN_FAILURE;
        }

        public void ResetState()
        {
            // Only _state is reset here. Blackboard values written by an earlier failure stay in
            // place until a later failure overwrites them.
            _state = InnerState.todo;
        }
    }
}
