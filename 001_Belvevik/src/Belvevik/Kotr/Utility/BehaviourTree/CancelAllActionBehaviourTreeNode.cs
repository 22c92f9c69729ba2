/*
 * A tree leaf that calls the manager's CancelAllAction and succeeds in the same tick, so it never
 * reports running. It holds no state of its own, which is why ResetState is empty.
 */
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    /// <summary>
    /// Clears every tutorial overlay at once.
    /// </summary>
    public class CancelAllActionBehaviourTreeNode : IBehaviourTreeNode
    {
        TutorialManager _manager;

        public CancelAllActionBehaviourTreeNode(TutorialManager manager)
        {
            _manager = manager;
        }

        public BehaviourState Update()
        {
            _manager.CancelAllAction();
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
