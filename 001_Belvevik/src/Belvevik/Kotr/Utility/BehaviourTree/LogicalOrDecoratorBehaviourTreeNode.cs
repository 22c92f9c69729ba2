using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
	/// <summary>
	/// Node that updates both child nodes and returns success if either of them
	/// returned success, otherwise failure
	/// </summary>
	public class LogicalOrDecoratorBehaviourTreeNode : IBehaviourTreeNode
	{
		
		private IBehaviourTreeNode _childNodeA;
		private IBehaviourTreeNode _childNodeB;

		public LogicalOrDecoratorBehaviourTreeNode(IBehaviourTreeNode child1, IBehaviourTreeNode child2) {
			_childNodeA = child1;
			_childNodeB = child2;
		}

		#region IBehaviourTreeNode implementation
		public BehaviourState Update ()
		{
			// Both children are always updated, with no short circuit. A running child counts as
			// failure here.
			BehaviourState node1State = _childNodeA.Update();
			BehaviourState node2State = _childNodeB.Update();

			return (node1State == BehaviourState.BTN_SUCCESS || node2State == BehaviourState.BTN_SUCCESS) ? BehaviourState.BTN_SUCCESS : BehaviourState.BTN_FAILURE;
		}
		
		/// <summary>
		/// Neither child is reset.
		/// </summary>
		public void ResetState ()
		{

		}
		#endregion
	}
}
