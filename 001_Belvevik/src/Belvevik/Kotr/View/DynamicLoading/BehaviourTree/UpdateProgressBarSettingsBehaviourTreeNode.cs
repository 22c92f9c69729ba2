/*
 * Behaviour-tree leaf that hands a fixed start point, target value and bar state to the loading
 * mediator's progress bar, then succeeds on that same tick.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class UpdateProgressBarSettingsBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private float _startPoint;
        private float _targetValue;
        private DynamicLoadingNGUI.DynamicLoadingProgressBarState _progressBarState;
        
        public UpdateProgressBarSettingsBehaviourTreeNode(DynamicLoadingNGUIMediator manager, float startPoint, float targetValue, DynamicLoadingNGUI.DynamicLoadingProgressBarState progressBarState)
        {
            _startPoint = startPoint;
            _targetValue = targetValue;
            _progressBarState = progressBarState;
            _manager = manager;
        }

        public BehaviourState Update()
        {
            _manager.SetProgressBarTargetValues(_startPoint, _targetValue);
            _manager.SetProgressBarState(_progressBarState);

            return BehaviourState.BTN_SUCCESS;
        }

        /// <summary>
        /// Nothing changes between ticks, so there is nothing to reset, and every Update sends the
        /// same three values again.
        /// </summary>
        public void ResetState()
        {
            
        }
    }
}
