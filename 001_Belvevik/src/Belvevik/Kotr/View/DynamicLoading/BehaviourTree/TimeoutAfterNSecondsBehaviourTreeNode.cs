/*
 * Wraps a child behaviour-tree node and fails it if the child keeps reporting running for longer
 * than a set number of seconds. The timer starts on the child's first running result, not at
 * construction, and is cleared whenever the child finishes. On timeout it writes a timeout error
 * into the mediator's blackboard. From then on the node returns failure without ticking the child
 * until ResetState is called.
 */
using static Belvevik.Kotr.Events.Startup;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class TimeoutAfterNSecondsBehaviourTreeNode : IBehaviourTreeNode
    {
        private bool _timerStarted;
        private bool _hasTimedOut;
        private float _timerStartTime;
        private float _timeoutTime;

        private IBehaviourTreeNode _childNode;

        private DynamicLoadingNGUIMediator _manager;
        private DynamicLoadingNGUIMediator.LoadLoginErrorArea _area;

        public TimeoutAfterNSecondsBehaviourTreeNode(DynamicLoadingNGUIMediator manager, float timeoutTime, DynamicLoadingNGUIMediator.LoadLoginErrorArea area, IBehaviourTreeNode childNode)
        {
            _manager = manager;
            _childNode = childNode;
            _timeoutTime = timeoutTime;
            _area = area;
        }

        public BehaviourState Update()
        {
            // Once timed out, the child is no longer updated; only ResetState clears this flag.
            if (_hasTimedOut)
            {
                return BehaviourState.BTN_FAILURE;
            }

            BehaviourState state = _childNode.Update();

            switch (state)
            {
                case BehaviourState.BTN_FAILURE:
                case BehaviourState.BTN_SUCCESS:
                case BehaviourState.BTN_FAILURE_DONT_RETRY:
                    // A finished child clears the timing, so a later run gets the full timeout
                    // again.
                    ResetTimer();
                    break;
                case BehaviourState.BTN_RUNNING:
                    {
                        if (!_timerStarted)
                        {
                            _timerStarted = true;
                            // Real time ignores the game's time scale, so slowing or pausing the
                            // game does not stretch the timeout.
                            _timerStartTime = UnityEngine.Time.realtimeSinceStartup;
                        }

                        // The comparison is strictly greater: with a 10 second timeout started at
                        // 3.0, the first tick after 13.0 fails.
                        if (UnityEngine.Time.realtimeSinceStartup > _timerStartTime + _timeoutTime)
                        {
                            _hasTimedOut = true;

                            _manager.SetBlackboardValue("load_error_area", null, _area);
                            _manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.timeout);
                            // Subtype and message are set empty so that text from an earlier error
                            // does not remain.
                            _manager.SetBlackboardValue("load_error_subtype", null, "");
                            _manager.SetBlackboardValue("load_error_message", null, "");
                                
                            return BehaviourState.BTN_FAILURE;
                        }
                    }
                    break;
            }

            return state;
        }

        public void ResetState()
        {
            ResetTimer();
            _childNode.ResetState();
        }

        private void ResetTimer()
        {
            _timerStarted = false;
            _hasTimedOut = false;
            _timerStartTime = 0;
        }
    }
}
