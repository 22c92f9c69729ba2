using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
	/// <summary>
	/// Will return success if the child node has returned success at least once and the child node returns a failure state
	/// </summary>
	public class IgnoreFailIfSucceededOnceDecoratorBehaviourTreeNode : IBehaviourTreeNode
	{
		private IBehaviourTreeNode _child;

		/// <summary>
		///	Indicates whether the child node has returned success before or not
		/// </summary>
		private bool _hasSucceeded;

		public IgnoreFailIfSucceededOnceDecoratorBehaviourTreeNode (IBehaviourTreeNode child)
		{
			_child = child;
		}
		
		#region BehaviourTreeNode implementation
		public BehaviourState Update ()
		{
			BehaviourState childState = _child.Update();
			// Only BTN_FAILURE is masked, and only after an earlier success since the last reset.
			if (childState == BehaviourState.BTN_FAILURE && _hasSucceeded) {
				return BehaviourState.BTN_SUCCESS;
			}
			if (childState == BehaviourState.BTN_SUCCESS)
			{
				_hasSucceeded = true;
			}
			return childState;
		}
		/// <summary>
		/// The child itself is not reset.
		/// </summary>
		public void ResetState ()
		{
			_hasSucceeded = false;
		}
		#endregion
	}
}
