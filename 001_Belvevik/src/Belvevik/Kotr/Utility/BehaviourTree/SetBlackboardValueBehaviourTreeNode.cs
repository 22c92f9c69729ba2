/*
 * Writes a fixed value into the manager's blackboard on every Update and always reports success.
 */
using System;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class SetBlackboardValueBehaviourTreeNode : IBehaviourTreeNode
	{
		private IBehaviourTreeManager _manager;
		private string _key;
		private IComparable _extraInfo;
		private IComparable _value;
		
		public SetBlackboardValueBehaviourTreeNode(IBehaviourTreeManager manager, string key, IComparable extraInfo, IComparable value)
		{
			_manager = manager;
			_key = key;
			_extraInfo = extraInfo;
			_value = value;
		}
		
		#region IBehaviourTreeNode implementation
		public BehaviourState Update ()
		{
			// The value is stored under the key together with the extra info, the same pair that
			// ConditionalBehaviourTreeNode later passes to GetValueFromBlackboard.
			_manager.SetBlackboardValue(_key, _extraInfo, _value);
			return BehaviourState.BTN_SUCCESS;
		}
		
		public void ResetState ()
		{

		}
		#endregion
	}
}
