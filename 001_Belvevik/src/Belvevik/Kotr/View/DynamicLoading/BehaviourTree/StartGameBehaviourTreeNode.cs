/*
 * Starts the game load the first time the tree reaches this node. If the kingdom's race spec is
 * set, it sends FTE funnel and status metrics and then asks Startup to load the game; otherwise it
 * only logs. The _started flag limits the body to the first tick, and every tick reports success.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Context;
using Belvevik.Lumberjack;
namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    internal class StartGameBehaviourTreeNode : BaseMediator, IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private bool _started;

        public StartGameBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
        }

        public BehaviourState Update()
        {
            // Both branches set _started, so when the race spec is missing, the load request is
            // not tried again on later ticks.
            if (!_started)
            {
                if (KotrContext.Instance.Model.Kingdom.RaceSpec == null)
                {
                    Logger.LogUi(LogLevel.INFO, "RaceSpec should be set by now");
                }
                else
                {
                    if (ClientSingleton.Instance.MetricsManager.IsFTE())
                    {
                        ClientSingleton.Instance.MetricsManager.SendFunnelEvent("fte_p02", "starting_game");
                    }

                    // Runs whether or not IsFTE is true, marking the flow completed before the
                    // load request.
                    ClientSingleton.Instance.MetricsManager.SetFTEStatus(MetricsManager.FTEState.CompletedFlow);

                    Startup.TriggerRequestToLoadGame();
                }

                _started = true;
            }
            
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
