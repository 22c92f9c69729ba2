/*
 * A tree leaf that calls the manager's HideClickMarkerAction on every update and succeeds at once.
 * It keeps nothing between ticks, so ResetState is empty.
 */
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    /// <summary>
    /// Asks for no click marker this tick.
    /// </summary>
    public class HideClickMarkerActionBehaviourTreeNode : IBehaviourTreeNode
    {
        TutorialManager _manager;

        public HideClickMarkerActionBehaviourTreeNode(TutorialManager manager)
        {
            _manager = manager;
        }

        public BehaviourState Update()
        {
            _manager.HideClickMarkerAction();
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
