/*
 * Sets the UI state fixed at construction as the mediator's target on every tick and always
 * reports success; the state type is reached through the static using of DynamicLoadingNGUI.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using static DynamicLoadingNGUI;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class SetUIStateBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private DynamicLoadingUIState _state;

        public SetUIStateBehaviourTreeNode(DynamicLoadingNGUIMediator manager, DynamicLoadingUIState state)
        {
            _manager = manager;
            _state = state;
        }

        public BehaviourState Update()
        {
            _manager.SetTargetUIState(_state);
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
