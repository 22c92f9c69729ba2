/*
 * Syncs the static game data and, before that, connects the game. On the first tick it sets
 * progress to 0.2, fills the instance id into the game and chat server URLs when they hold a {0}
 * placeholder, and sets up the game context and services. It then clears earlier handlers,
 * registers the sync response, generic error and network error handlers, and dispatches the sync
 * request. Each of the three handlers unregisters before recording the result, and Update maps the
 * final state to success (progress 0.4), failure or don't-retry failure.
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
    internal class StaticSyncBehaviourTreeNode : BaseMediator, IBehaviourTreeNode
    {        
        protected InnerState _state = InnerState.todo;
        /// <summary>
        /// The completed values map to BTN_SUCCESS, BTN_FAILURE and BTN_FAILURE_DONT_RETRY in
        /// Update.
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

        public StaticSyncBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
            // Called at construction; Update later clears handlers with UnRegisterEvents before
            // adding its own.
            RegisterEvents();
        }

        #region Handlers
        private void HandleStaticSyncResponse(Event evt)
        {
            // The success handler also unregisters, so whichever event arrives first ends the
            // listening for this request.
            UnRegisterEvents(null);

            StaticSyncResponseEvent response = (StaticSyncResponseEvent)evt;
            // With Error clear, the step completes and logs success. With Error set, it fails with
            // type static_sync_failed, subtype 0 and an empty message.
            if (!response.Error)
            {
                _state = InnerState.completed_ok;
                Logger.LogUi(LogLevel.INFO, "Static data loaded.");
                if (ClientSingleton.Instance.MetricsManager.IsFTE())
                {
                    ClientSingleton.Instance.MetricsManager.SendFunnelEvent("fte_p02", "static_data_load_done");
                }
            }
            else
            {
                _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
                _manager.SetBlackboardValue("load_error_type", null, Startup.DownloadIssueType.static_sync_failed);
                _manager.SetBlackboardValue("load_error_subtype", null, 0);
                _manager.SetBlackboardValue("load_error_message", null, string.Empty);
                _state = InnerState.completed_failed;
                Logger.LogUi(LogLevel.INFO, "An error occurred loading static data.");
            }
        }

        private void HandleErrorResponse(Event evt)
        {
            UnRegisterEvents(null);

            GenericErrorResponseEvent response = (GenericErrorResponseEvent)evt;
            // A null or empty list fails with subtype 0 and an empty message. Otherwise only the
            // first entry's Code and Type are stored as subtype and message.
            if (response.Errors == null || response.Errors.Count == 0)
            {
                _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
                _manager.SetBlackboardValue("load_error_type", null, Startup.DownloadIssueType.static_sync_failed);
                _manager.SetBlackboardValue("load_error_subtype", null, 0);
                _manager.SetBlackboardValue("load_error_message", null, string.Empty);
                _state = InnerState.completed_failed;
                return;
            }

            _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
            _manager.SetBlackboardValue("load_error_type", null, Startup.DownloadIssueType.static_sync_failed);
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
            // Network errors end in completed_failed_dont_retry with type offline and the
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
                    _manager.SetPercentageComplete(0.2f);
                    Belvevik.Kotr.Services.ClientConfig.GameConfig gameConfig = ClientSingleton.Instance.GameConfig;
                    // The id is zero-padded to three digits, so an InstanceId of 7 turns "{0}"
                    // into "007". Only index {0} is supplied, so a higher placeholder index in
                    // either URL makes string.Format throw FormatException.
                    if (gameConfig.GameServerUrl.Contains("{0}")) {
                        gameConfig.GameServerUrl = string.Format(gameConfig.GameServerUrl, AccountsService.GetUserAccount().InstanceId.ToString("D3"));
                        // Chat goes with game
                        gameConfig.ChatServerUrl = string.Format(gameConfig.ChatServerUrl, AccountsService.GetUserAccount().InstanceId.ToString("D3"));
                    }
                    KotrContext.Instance.SetupGame(gameConfig.GameServerUrl, gameConfig.ChatServerUrl);
                    
                    SetupServices();
                    UnRegisterEvents(null); // remove handlers for other states
                    AddContextHandler("STATIC_SYNC_RESPONSE", HandleStaticSyncResponse);
                    AddContextHandler("ERROR_RESPONSE", HandleErrorResponse);
                    AddContextHandler("NETWORK_ERROR", HandleNetworkError);
                    // Only after the handlers above are registered and the state set to waiting, so
                    // a fast response is neither missed nor overwritten.
                    _state = InnerState.waiting;
                    Dispatch(new StaticSyncEvent());
                    return BehaviourState.BTN_RUNNING;
                case InnerState.waiting:
                    return BehaviourState.BTN_RUNNING;
                case InnerState.completed_ok:
                    // Runs on each tick that finds the sync complete, so repeated ticks keep the
                    // progress at 0.4.
                    _manager.SetPercentageComplete(0.4f);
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
