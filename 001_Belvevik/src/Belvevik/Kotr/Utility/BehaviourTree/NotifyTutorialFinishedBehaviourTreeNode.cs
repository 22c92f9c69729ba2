/*
 * A tree leaf that calls NotifyComplete on the manager and succeeds in the same tick. Updating it
 * again calls NotifyComplete again, because nothing records that it already ran.
 */
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    /// <summary>
    /// Marks the tutorial as complete.
    /// </summary>
    public class NotifyTutorialFinishedBehaviourTreeNode : IBehaviourTreeNode
    {
        TutorialManager _manager;

        public NotifyTutorialFinishedBehaviourTreeNode(TutorialManager manager)
        {
            _manager = manager;
        }

        public BehaviourState Update()
        {
            _manager.NotifyComplete();
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
