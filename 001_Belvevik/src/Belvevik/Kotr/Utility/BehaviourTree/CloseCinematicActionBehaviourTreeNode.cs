/*
 * Closes the tutorial cinematic on this node's first update, then keeps reporting running until
 * the manager says it is no longer open.
 */
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class CloseCinematicActionBehaviourTreeNode : IBehaviourTreeNode
    {
        TutorialManager _manager = null;
        bool _hasStarted = false;

        public CloseCinematicActionBehaviourTreeNode(TutorialManager manager)
        {
            _manager = manager;
        }

        public BehaviourState Update()
        {
            if (!_hasStarted)
            {
                _hasStarted = true;
                _manager.CloseCinematic();
                return BehaviourState.BTN_RUNNING;
            }

            return _manager.IsCinematicOpen ? BehaviourState.BTN_RUNNING : BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
            // Lets the next run call CloseCinematic again; without this a reused node would only
            // poll IsCinematicOpen.
            _hasStarted = false;
        }
    }
}
