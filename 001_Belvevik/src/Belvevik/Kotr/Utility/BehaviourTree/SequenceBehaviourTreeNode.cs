using System.Collections.Generic;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
	/// <summary>
	/// Behaviour tree node that will execute all child nodes in it's list.
	/// *ONLY* returns true if every single node in the list has successfully returned true.
	/// </summary>
	public class SequenceBehaviourTreeNode : IBehaviourTreeNode 
	{
		private List<IBehaviourTreeNode> _childNodes;

		// Used to keep track of the next node to run in the node list
		private int _nextToUpdateIdx;

		public SequenceBehaviourTreeNode(List<IBehaviourTreeNode> children) {
			// Copy children into our list for easier iteration
			_childNodes = new List<IBehaviourTreeNode>(children);
			_nextToUpdateIdx = 0;
		}

		#region IBehaviourTreeNode implementation

		/// <summary>
		/// Calls update on each node in the list and sees if they return successfully.
		/// Once a node has a result that is not truthy, the method will return and update will
		/// continue on the next call to update.
		/// </summary>
		/// <returns>The update.</returns>
		public BehaviourState Update () {
			// _nextToUpdateIdx is never advanced, so every update starts again from its start
			// value, 0, and re-runs children that have already succeeded.
			for (int i = _nextToUpdateIdx; i < _childNodes.Count; i++) {
				BehaviourState result = _childNodes[i].Update(); 
				// A BTN_FAILURE_DONT_RETRY result is not caught here, so the loop moves on past it
				// as if the child had succeeded.
				if (result == BehaviourState.BTN_RUNNING || result == BehaviourState.BTN_FAILURE) {
					return result;
				}
			}
			_nextToUpdateIdx = 0;
			return BehaviourState.BTN_SUCCESS;

		}

		/// <summary>
		/// Resets state of the node.
		/// In the sequence we only want to reset the node that is currently running because all other nodes up to this node
		/// should have been called with reset state already during iteration
		/// </summary>
		public void ResetState () {
			// Throws if the child list is empty, because index 0 does not exist.
			_childNodes[_nextToUpdateIdx].ResetState();
			_nextToUpdateIdx = 0;
		}
		#endregion
	}
}
