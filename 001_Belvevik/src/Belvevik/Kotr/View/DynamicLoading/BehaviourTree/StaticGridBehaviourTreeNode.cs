using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Context;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Context.Events.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    internal class StaticGridBehaviourTreeNode : BaseMediator, IBehaviourTreeNode
    {
        protected InnerState _state = InnerState.todo;
        /// <summary>
        /// Values after waiting are final until ResetState. Update reports completed_failed and
        /// unknown values as BTN_FAILURE, and completed_failed_dont_retry as
        /// BTN_FAILURE_DONT_RETRY.
        /// </summary>
        protected enum InnerState
        {
            todo,
            waiting, // sent request
            completed_ok,
            completed_failed,
            completed_failed_dont_retry
        };

        private DynamicLoadingNGUIMediator _manager;

        public StaticGridBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
            // Called at construction, before Update adds any context handlers.
            RegisterEvents();
        }

        #region Handlers
        private void HandleStaticGridResponse(Event evt)
        {
            GetStaticGridResponseEvent response = (GetStaticGridResponseEvent)evt;
            // With Error clear, the step completes and logs that the map data loaded. With Error
            // set, it fails with type static_grid_failed, subtype 0 and an empty message.
            if (!response.Error) 
            {
                _state = InnerState.completed_ok;
                Logger.LogUi(LogLevel.INFO, "Map data loaded.");
                if (ClientSingleton.Instance.MetricsManager.IsFTE())
                {
                    ClientSingleton.Instance.MetricsManager.SendFunnelEvent("fte_p02", "static_grid_done");
                }
            }
            else
            {
                _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
                _manager.SetBlackboardValue("load_error_type", null, Startup.DownloadIssueType.static_grid_failed);
                _manager.SetBlackboardValue("load_error_subtype", null, 0);
                _manager.SetBlackboardValue("load_error_message", null, string.Empty);
                _state = InnerState.completed_failed;
            }
        }

        private void HandleErrorResponse(Event evt)
        {
            UnRegisterEvents(null);

            GenericErrorResponseEvent response = (GenericErrorResponseEvent)evt;
            // Generic error events are recorded with type sync_failed, while a failed grid
            // response uses static_grid_failed, so the blackboard tells the two causes apart. An
            // empty or null list gives subtype 0 and an empty message.
            if (response.Errors == null || response.Errors.Count == 0)
            {
                _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
                _manager.SetBlackboardValue("load_error_type", null, Startup.DownloadIssueType.sync_failed);
                _manager.SetBlackboardValue("load_error_subtype", null, 0);
                _manager.SetBlackboardValue("load_error_message", null, string.Empty);
                _state = InnerState.completed_failed;
                return;
            }

            // With at least one error, only the first entry is used: its Code becomes the subtype
            // and its Type the message.
            _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
            _manager.SetBlackboardValue("load_error_type", null, Startup.DownloadIssueType.sync_failed);
            _manager.SetBlackboardValue("load_error_subtype", null, response.Errors[0].Code);
            _manager.SetBlackboardValue("load_error_message", null, response.Errors[0].Type);
            _state = InnerState.completed_failed;
        }

        private void HandleNetworkError(Event evt)
        {
            UnRegisterEvents(null);

            NotificationEvent response = (NotificationEvent)evt;
            _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
            _manager.SetBlackboardValue("load_error_type", null, Startup.DownloadIssueType.offline);
            _manager.SetBlackboardValue("load_error_subtype", null, 0);
            _manager.SetBlackboardValue("load_error_message", null, response.Notification.Message);
            // The offline case ends in completed_failed_dont_retry, so Update reports
            // BTN_FAILURE_DONT_RETRY with the notification's message.
            _state = InnerState.completed_failed_dont_retry;
        }
        #endregion

        #region IBehaviourTreeNode
        public BehaviourState Update()
        {
            switch (_state)
            {
                case InnerState.todo:
                    AddContextHandler("GET_STATIC_GRID_RESPONSE", HandleStaticGridResponse);
                    AddContextHandler("ERROR_RESPONSE", HandleErrorResponse);
                    AddContextHandler("NETWORK_ERROR", HandleNetworkError);
                    // The request goes through WorldMapService rather than a dispatched event, but
                    // the response still arrives as GET_STATIC_GRID_RESPONSE.
                    // Set before the request call, so a reply that arrives during the call keeps
                    // its result.
                    _state = InnerState.waiting;
                    WorldMapService.RequestOurStaticGrid();
                    return BehaviourState.BTN_RUNNING;
                case InnerState.waiting:
                    return BehaviourState.BTN_RUNNING;
                case InnerState.completed_ok:
                    // Runs on every tick that finds the step complete, so the progress is set to
                    // 0.75 each time.
                    _manager.SetPercentageComplete(0.75f);
                    return BehaviourState.BTN_SUCCESS;
                case InnerState.completed_failed:
                    return BehaviourState.BTN_FAILURE;
                case InnerState.completed_failed_dont_retry:
                    return BehaviourState.BTN_FAILURE_DONT_RETRY;
                default:
                    return BehaviourState.BTN_FAILURE;
            }
        }

        public void ResetState()
        {
            _state = InnerState.todo;
        }
        #endregion
    }
}
