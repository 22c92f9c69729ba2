/*
 * Updates every child on each tick, in list order, and merges their results. A RUNNING child makes
 * the whole node RUNNING. A FAILURE from any child after the first ends the pass as FAILURE. With
 * an empty list, the result is SUCCESS.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class ConcurrentBehaviourTreeNode : IBehaviourTreeNode
	{
		private List<IBehaviourTreeNode> _childNodes;
		

		/// <summary>
		/// The list is copied, so later changes to the caller's list do not reach this node.
		/// </summary>
		public ConcurrentBehaviourTreeNode (List<IBehaviourTreeNode> children) {
			_childNodes = new List<IBehaviourTreeNode>(children);
		}

		#region IBehaviourTreeNode implementation

		public BehaviourState Update ()
		{
			BehaviourState result = BehaviourState.BTN_SUCCESS;
			bool firstRun = true;
			BehaviourState finalReturnBehaviourState = result;

			// Example: children returning SUCCESS, RUNNING, FAILURE give RUNNING after the second
			// child, then FAILURE after the third, which overrides it.
			foreach (IBehaviourTreeNode node in _childNodes) {
				result = node.Update();
				if (result == BehaviourState.BTN_FAILURE) {
					if (firstRun) {
						// first child node uses failures to break loops; so ignore failure on first iteration and return success
						return BehaviourState.BTN_SUCCESS;
					}
					else {
						finalReturnBehaviourState = BehaviourState.BTN_FAILURE;
						break;
					}
				} else if (result == BehaviourState.BTN_RUNNING) {
					finalReturnBehaviourState = BehaviourState.BTN_RUNNING;
				}
				firstRun = false;
			}

			return finalReturnBehaviourState;
		}

		public void ResetState ()
		{
			foreach (IBehaviourTreeNode node in _childNodes) {
				node.ResetState();
			}
		}
	}
	#endregion
}
