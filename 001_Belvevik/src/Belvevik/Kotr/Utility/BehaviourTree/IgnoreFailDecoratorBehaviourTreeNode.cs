using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
	/// <summary>
	/// Whatever state the child returns, this node will always return success
	/// This node should be used whenver you want a failure to be treated as a success
	/// </summary>
	public class IgnoreFailDecoratorBehaviourTreeNode : IBehaviourTreeNode
	{
		private IBehaviourTreeNode _childNode;
		public IgnoreFailDecoratorBehaviourTreeNode(IBehaviourTreeNode childNode)
		{
			_childNode = childNode;
		}

		#region IBehaviourTreeNode implementation
		public BehaviourState Update ()
		{
			BehaviourState childState = _childNode.Update();
			// Only BTN_FAILURE is turned into success. Running and any other state are returned as
			// they are.
			if (childState == BehaviourState.BTN_FAILURE) {
				return BehaviourState.BTN_SUCCESS;
			}
			return childState;
		}
		/// <summary>
		/// The child's state is not reset here.
		/// </summary>
		public void ResetState ()
		{
		}
		#endregion
	}
}
