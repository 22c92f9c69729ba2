using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
	/// <summary>
	/// Will return success once the child as returned success once
	/// </summary>
	public class SucceedOnceDecoratorBehaviourTreeNode : IBehaviourTreeNode
	{
		private IBehaviourTreeNode _child;

		/// <summary>
		///	Indicates whether the child node has returned success before or not
		/// </summary>
		private bool _hasSucceeded;

		public SucceedOnceDecoratorBehaviourTreeNode (IBehaviourTreeNode child)
		{
			_child = child;
		}
		
		#region BehaviourTreeNode implementation
		public BehaviourState Update ()
		{
			// quick return if we have already succeeded
			if (_hasSucceeded) {
				return BehaviourState.BTN_SUCCESS;
			}

			BehaviourState childState = _child.Update();
			if (childState == BehaviourState.BTN_SUCCESS) {

				_hasSucceeded = true;
			}
			return childState;
		}
		public void ResetState ()
		{
			_hasSucceeded = false;
			_child.ResetState();
		}
		#endregion
	}
}
