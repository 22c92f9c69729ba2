using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    /// <summary>
    /// Shows the tutorial's skip button where the build allows it.
    /// </summary>
    public class SetSkipButtonActiveBehaviourTreeNode : IBehaviourTreeNode
    {
        TutorialManager _manager;

        public SetSkipButtonActiveBehaviourTreeNode(TutorialManager manager)
        {
            _manager = manager;
        }

        public BehaviourState Update()
        {
            _manager.SetSkipButtonActive();
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
