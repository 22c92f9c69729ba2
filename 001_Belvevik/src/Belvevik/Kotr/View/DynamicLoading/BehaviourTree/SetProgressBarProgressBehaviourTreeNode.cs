/*
 * Pushes a fixed progress value, given at construction, to the loading mediator on every tick and
 * always reports success, so it can sit between load steps as a progress marker.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class SetProgressBarProgressBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private float _progressToSet;

        public SetProgressBarProgressBehaviourTreeNode(DynamicLoadingNGUIMediator manager, float progressToSet)
        {
            _manager = manager;
            _progressToSet = progressToSet;
        }

        public BehaviourState Update()
        {
            _manager.SetPercentageComplete(_progressToSet);
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
