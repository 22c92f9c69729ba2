/*
 * Loads the world-map grid as one step of the loading tree. The first Update hooks the reply
 * handlers, asks for the grid chunks that cover the static grid's region and requests a sync, then
 * reports RUNNING until a handler moves the state on. A grid reply without error ends in success
 * and sets the loading percentage to 0.9. A grid error or an error response ends in an ordinary
 * failure, while the network-error handler ends in a failure that is not to be retried. Each
 * failing handler first fills the four load_error blackboard keys for the login area.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Events.WorldMap;
using DownloadIssueType = Belvevik.Kotr.Events.Startup.DownloadIssueType;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;


namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    class GridBehaviourTreeNode : BaseMediator, IBehaviourTreeNode
    {
        protected enum InnerState
        {
            todo,
            waiting,
            completed_ok,
            completed_failed,
            completed_failed_dont_retry
        }

        private DynamicLoadingNGUIMediator _manager;
        protected InnerState _state = InnerState.todo;

        public GridBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
            // Event registration happens here on construction, while the reply handlers are added
            // on the first Update.
            RegisterEvents();
        }

        private void HandleGetGridResponse(Event evt)
        {
            GetGridResponseEvent evt2 = (GetGridResponseEvent) evt;

            if (evt2.Error == false)
            {
                _state = InnerState.completed_ok;
                Logger.LogUi(LogLevel.DEBUG, "Grid data loaded." );

                if(ClientSingleton.Instance.MetricsManager.IsFTE())
                {
                    ClientSingleton.Instance.MetricsManager.SendFunnelEvent("fte_p02", "get_grid_done");
                }
                
            }
            else
            {
                _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
                _manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.grid_failed);
                // A grid error carries no details, so subtype 0 and an empty message are stored.
                _manager.SetBlackboardValue("load_error_subtype", null, 0);
                _manager.SetBlackboardValue("load_error_message", null, string.Empty);
                _state = InnerState.completed_failed;
            }
        }

        private void HandleErrorResponse(Event evt)
        {
            UnRegisterEvents(null);
            GenericErrorResponseEvent evt2 = (GenericErrorResponseEvent)evt;

            // A missing or empty error list still fails, with subtype 0 and an empty message.
            // Otherwise only the first error's Code and Type are reported and any later ones are
            // dropped.
            if (evt2.Errors == null || evt2.Errors.Count == 0)
            {
                _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
                _manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.sync_failed);
                _manager.SetBlackboardValue("load_error_subtype", null, 0);
                _manager.SetBlackboardValue("load_error_message", null, string.Empty);
                _state = InnerState.completed_failed;
                return;
            }
            
            _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
            _manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.sync_failed);
            _manager.SetBlackboardValue("load_error_subtype", null, evt2.Errors[0].Code);
            _manager.SetBlackboardValue("load_error_message", null, evt2.Errors[0].Type);
            _state = InnerState.completed_failed;
        }

        private void HandleNetworkError(Event evt)
        {
            // The notification's message becomes the error message, the error type is offline, and
            // the state is the don't-retry failure rather than completed_failed.
            UnRegisterEvents(null);
            NotificationEvent evt2 = (NotificationEvent) evt;
            
            _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
            _manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.offline);
            _manager.SetBlackboardValue("load_error_subtype", null, 0);
            _manager.SetBlackboardValue("load_error_message", null, evt2.Notification.Message);
            _state = InnerState.completed_failed_dont_retry;
        }

        public BehaviourState Update()
        {
            switch (_state)
            {
                case InnerState.todo:
                    AddContextHandler("GET_GRID_RESPONSE", HandleGetGridResponse);
                    AddContextHandler("ERROR_RESPONSE", HandleErrorResponse);
                    // Stays here until a reply handler changes the state; there is no timeout in
                    // this node. Set before the requests, so a reply during them keeps its result.
                    _state = InnerState.waiting;
                    Dispatch(new GetGridEvent(WorldMapService.GetMapController().RegionToChunks(WorldMapService.GetStaticGrid().Region)));
                    Dispatch(new SyncEvent(true));
                    return BehaviourState.BTN_RUNNING;

                case InnerState.waiting:
                    return BehaviourState.BTN_RUNNING;

                // The 0.9 progress is written on every Update that finds this state, not only the
                // first.
                case InnerState.completed_ok:
                    _manager.SetPercentageComplete(0.9f);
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
    }
}
