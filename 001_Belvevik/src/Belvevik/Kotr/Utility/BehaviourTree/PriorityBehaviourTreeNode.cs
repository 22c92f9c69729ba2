using System.Collections.Generic;
using UnityEngine;

namespace Belvevik.Kotr.Utility.BehaviourTree {
	/// <summary>
	/// Behaviour tree node that returns control back when one of the child nodes returns a success state
	/// if a success state is captured, all subsequent child nodes are ignored during the update
	/// </summary>
	public class PriorityBehaviourTreeNode : IBehaviourTreeNode 
	{
		private List<IBehaviourTreeNode> _childNodes;
		// keep track of last running node so we can call reset on it
		private int _lastRunningIdx = -1;
		
		public PriorityBehaviourTreeNode(List<IBehaviourTreeNode> children)
		{
			_childNodes = new List<IBehaviourTreeNode>(children);
		}
		
		#region IBehaviourTreeNode implementation
		
		/// <summary>
		/// Children are tried in list order. The first one that succeeds or is running wins, and
		/// the children after it are not updated.
		/// </summary>
		public BehaviourState Update () {
			for (int i = 0; i < _childNodes.Count; i++) {
				BehaviourState result = _childNodes[i].Update();
				if (result == BehaviourState.BTN_SUCCESS || result == BehaviourState.BTN_RUNNING) {
					// need to reset the state of the last running node if the last running is not the current
					if (_lastRunningIdx != i && _lastRunningIdx != -1) {
						_childNodes[_lastRunningIdx].ResetState();
					}
					_lastRunningIdx = i;

					return result;
				}
			}

			// When every child fails, no child counts as running.
			_lastRunningIdx = -1;
			return BehaviourState.BTN_FAILURE;
		}
		
		public void ResetState () {
			if (_lastRunningIdx != -1) {
				_childNodes[_lastRunningIdx].ResetState();
			}
			_lastRunningIdx = -1;
		}
		#endregion
	}
}
