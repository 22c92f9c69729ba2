/*
 * A tree leaf that passes its window state, fixed at construction, to the manager's
 * UpdateCinematic and succeeds in the same tick. Unlike the opening node, it does not wait to see
 * whether the window reacts.
 */
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    /// <summary>
    /// Moves the open cinematic window on to another state.
    /// </summary>
    public class UpdateCinematicActionBehaviourTreeNode : IBehaviourTreeNode
    {
        TutorialManager _manager;
        TutorialWindow.TutorialWindowState _state;

        public UpdateCinematicActionBehaviourTreeNode(TutorialManager manager, TutorialWindow.TutorialWindowState state)
        {
            _manager = manager;
            _state = state;
        }

        public BehaviourState Update()
        {
            _manager.UpdateCinematic(_state);
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
