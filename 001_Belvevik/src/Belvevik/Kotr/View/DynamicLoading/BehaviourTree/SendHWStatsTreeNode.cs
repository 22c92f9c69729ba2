/*
 * Sends the hardware statistics to the metrics manager once, as a behaviour tree step, using the
 * master id and master session id from the loading mediator's account info. Every tick reports
 * success whether or not a send happened, so this node never holds up the tree. The _sentHWStats
 * flag makes all later ticks skip the work once a send has gone out.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class SendHWStatsTreeNode : IBehaviourTreeNode
    {
        /// <summary>
        /// Set only after SendHardwareStats has been called, and ResetState leaves it alone, so one
        /// node instance sends at most once.
        /// </summary>
        private bool _sentHWStats;
        private DynamicLoadingNGUIMediator _mediatingManager;

        public SendHWStatsTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _mediatingManager = manager;
        }

        public BehaviourState Update()
        {
            if (_sentHWStats)
            {
                return BehaviourState.BTN_SUCCESS;
            }

            MetricsManager metricsMan = ClientSingleton.Instance.MetricsManager;
            // Each missing prerequisite below logs and returns success without setting the flag,
            // so a later tick tries again once the metrics manager, mediator, account info and
            // session id are all available.
            if (metricsMan == null)
            {
                Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.INFO, "SendHWStatsTreeNode: MetricsMan is null error");
                return BehaviourState.BTN_SUCCESS;
            }

            if (_mediatingManager == null)
            {
                Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.INFO, "SendHWStatsTreeNode: parent mediator is null error");
                return BehaviourState.BTN_SUCCESS;
            }

            if (_mediatingManager.AccountInfo == null)
            {
                Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.INFO, "SendHWStatsTreeNode: account info is null error");
                return BehaviourState.BTN_SUCCESS;
            }

            if (_mediatingManager.AccountInfo.MasterSessionId == string.Empty)
            {
                Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.INFO, "SendHWStatsTreeNode: empty master session");
                return BehaviourState.BTN_SUCCESS;
            }

            metricsMan.SendHardwareStats(_mediatingManager.AccountInfo.MasterId, _mediatingManager.AccountInfo.MasterSessionId);
            _sentHWStats = true;

            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
            // Never gets reset as this should only be sent once
        }
    }
}
