using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    /// <summary>
    /// Opens the cinematic window on a state and succeeds once it is open.
    /// </summary>
    public class OpenCinematicActionBehaviourTreeNode : IBehaviourTreeNode
    {
        TutorialManager _manager;
        TutorialWindow.TutorialWindowState _state;
        bool _hasStarted;

        public OpenCinematicActionBehaviourTreeNode(TutorialManager manager, TutorialWindow.TutorialWindowState state)
        {
            _manager = manager;
            _state = state;
        }

        public BehaviourState Update()
        {
            if (!_hasStarted)
            {
                _hasStarted = true;
                _manager.ShowCinematic(_state);
                // The manager opens the window after the tree update, so success is judged from
                // the next update on.
                return BehaviourState.BTN_RUNNING;
            }

            return _manager.IsCinematicOpen ? BehaviourState.BTN_SUCCESS : BehaviourState.BTN_RUNNING;
        }

        public void ResetState()
        {
            _hasStarted = false;
        }
    }
}
