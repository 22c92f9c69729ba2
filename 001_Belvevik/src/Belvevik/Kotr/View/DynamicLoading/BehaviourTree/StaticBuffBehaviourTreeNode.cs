/*
 * Loads the static buff data as a tree step that waits on a response event. The first Update
 * registers handlers for the buff response, generic error and network error events, moves to
 * waiting and dispatches the sync request. Later ticks report running until a handler moves the
 * state on. On failure, the handlers write four blackboard values (area, type, subtype, message)
 * that describe the load error. Update then turns the final state into success, failure or
 * don't-retry failure.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Context;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    internal class StaticBuffBehaviourTreeNode : BaseMediator, IBehaviourTreeNode
    {
        protected InnerState _state = InnerState.todo;
        protected enum InnerState
        {
            todo,
            waiting, // sent request
            completed_ok,
            completed_failed,
            completed_failed_dont_retry
        };

        private DynamicLoadingNGUIMediator _manager;

        public StaticBuffBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
            // Called at construction, before Update adds any context handlers.
            RegisterEvents();
        }

        #region Handlers
        private void HandleStaticBuffResponse(Event evt)
        {
            StaticBuffResponseEvent response = (StaticBuffResponseEvent)evt;
            // A response with Error clear completes the step. With Error set, the step fails with
            // type static_buff_failed, subtype 0 and an empty message.
            if (!response.Error)
            {
                _state = InnerState.completed_ok;
                if (ClientSingleton.Instance.MetricsManager.IsFTE())
                {
                    ClientSingleton.Instance.MetricsManager.SendFunnelEvent("fte_p02", "buff_loading_done");
                }
            }
            else
            {
                _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
                _manager.SetBlackboardValue("load_error_type", null, Startup.DownloadIssueType.static_buff_failed);
                _manager.SetBlackboardValue("load_error_subtype", null, 0);
                _manager.SetBlackboardValue("load_error_message", null, string.Empty);
                _state = InnerState.completed_failed;
            }
        }

        private void HandleErrorResponse(Event evt)
        {
            UnRegisterEvents(null);

            GenericErrorResponseEvent response = (GenericErrorResponseEvent)evt;
            // A null or empty error list still fails the step, with subtype 0 and an empty
            // message. Otherwise the first entry's Code and Type become subtype and message, and
            // any further entries are ignored.
            if (response.Errors == null || response.Errors.Count == 0)
            {
                _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
                _manager.SetBlackboardValue("load_error_type", null, Startup.DownloadIssueType.static_buff_failed);
                _manager.SetBlackboardValue("load_error_subtype", null, 0);
                _manager.SetBlackboardValue("load_error_message", null, string.Empty);
                _state = InnerState.completed_failed;
                return;
            }

            _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
            _manager.SetBlackboardValue("load_error_type", null, Startup.DownloadIssueType.static_buff_failed);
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
            // A network error ends in its own state, which Update reports as
            // BTN_FAILURE_DONT_RETRY rather than BTN_FAILURE, with type offline and the
            // notification's text as the message.
            _state = InnerState.completed_failed_dont_retry;
        }
        #endregion

        #region IBehaviourTreeNode
        public BehaviourState Update()
        {
            switch (_state)
            {
                case InnerState.todo:
                    AddContextHandler("STATIC_BUFF_RESPONSE", HandleStaticBuffResponse);
                    AddContextHandler("ERROR_RESPONSE", HandleErrorResponse);
                    AddContextHandler("NETWORK_ERROR", HandleNetworkError);
                    // The state moves to waiting before Dispatch, so a response delivered during the
                    // dispatch call keeps its result.
                    _state = InnerState.waiting;
                    Dispatch(new StaticBuffSyncEvent());
                    return BehaviourState.BTN_RUNNING;
                case InnerState.waiting:
                    return BehaviourState.BTN_RUNNING;
                case InnerState.completed_ok:
                    // Runs on every tick that finds the step complete, so repeated ticks keep
                    // setting the progress to 0.5.
                    _manager.SetPercentageComplete(0.5f);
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
