using UnityEngine;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
	/// <summary>
	/// Node that will execute the child node until it returns a success
	/// it will block all calls to update if it has not returned success
	/// </summary>
	public class BlockingDecoratorBehaviourTreeNode : IBehaviourTreeNode
	{

		private IBehaviourTreeNode _child;

		public BlockingDecoratorBehaviourTreeNode(IBehaviourTreeNode child)
		{
			_child = child;
		}
		
		#region IBehaviourTreeNode implementation
		public BehaviourState Update ()
		{
			// Running and both failure states all map to running, so the parent keeps waiting
			// until the child succeeds.
			return _child.Update() == BehaviourState.BTN_SUCCESS ? BehaviourState.BTN_SUCCESS : BehaviourState.BTN_RUNNING;
		}
		
		public void ResetState ()
		{
			_child.ResetState();
		}
		#endregion
	}
}
