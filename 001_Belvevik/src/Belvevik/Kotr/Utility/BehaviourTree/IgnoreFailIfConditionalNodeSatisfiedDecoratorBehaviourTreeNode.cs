using Belvevik.Lumberjack;
using System.Linq;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
	/// <summary>
	/// Whatever state the child returns, this node will always return success apart from when the child returns failure and the
	/// passed in conditional node does NOT eval as success
	/// This node should be used whenver you want a failure to be treated as a success, but only if a failure was not caused by a condition
	/// </summary>
	public class IgnoreFailIfConditionalNodeSatisfiedDecoratorBehaviourTreeNode : IBehaviourTreeNode
	{
		private IBehaviourTreeNode _childNode;
		private IBehaviourTreeNode _conditionNode;
		public IgnoreFailIfConditionalNodeSatisfiedDecoratorBehaviourTreeNode(IBehaviourTreeNode childNode, IBehaviourTreeNode conditionNode)
		{
			_childNode = childNode;
			_conditionNode = conditionNode;
		}

		#region IBehaviourTreeNode implementation
		public BehaviourState Update ()
		{
			BehaviourState childState = _childNode.Update();
			// The condition node is updated only when the child fails. Its success or running
			// replaces the child's result, while any other condition result passes the child's
			// failure through unchanged.
			if (childState == BehaviourState.BTN_FAILURE || childState == BehaviourState.BTN_FAILURE_DONT_RETRY) {
				BehaviourState conditionalState = _conditionNode.Update();
				switch(conditionalState) {
					case BehaviourState.BTN_RUNNING:
						childState = BehaviourState.BTN_RUNNING;
						break;
					case BehaviourState.BTN_SUCCESS:
						childState = BehaviourState.BTN_SUCCESS;
						break;
					default:
					break;
				}
			}
			return childState;
		}
		/// <summary>
		/// Neither the child nor the condition node is reset.
		/// </summary>
		public void ResetState ()
		{
		}
		#endregion
	}
}
