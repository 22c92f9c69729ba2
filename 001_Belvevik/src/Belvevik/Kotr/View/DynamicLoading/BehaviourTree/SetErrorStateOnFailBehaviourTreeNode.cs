/*
 * Wraps one child node and passes the child's result back unchanged. When that result is
 * BTN_FAILURE, it also sets the mediator's load_error_occured blackboard value to true, so the
 * rest of the tree can see that a load step failed.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class SetErrorStateOnFailBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private IBehaviourTreeNode _childNode;

        public SetErrorStateOnFailBehaviourTreeNode(DynamicLoadingNGUIMediator manager, IBehaviourTreeNode childNode)
        {
            _manager = manager; 
            _childNode = childNode;
        }

        public BehaviourState Update()
        {
            BehaviourState state = _childNode.Update();
            
            switch (state)
            {
                // Only plain failure sets the flag; BTN_FAILURE_DONT_RETRY, running, success and
                // any other state all take the default case.
                case BehaviourState.BTN_FAILURE:   // child failed
                {
                    _manager.SetBlackboardValue("load_error_occured", null, true);
                    break;
                }
                default:
                {
                    break;
                }
            }

            return state;
        }

        public void ResetState()
        {
        }
    }
}
