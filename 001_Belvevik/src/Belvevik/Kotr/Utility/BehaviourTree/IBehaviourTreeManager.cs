using System;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
	/// <summary>
	/// Owner of a tree's blackboard: entries are found by field name and, within a field, by their
	/// additional info (null means the field's first entry).
	/// </summary>
	public interface IBehaviourTreeManager
	{
		void SetBlackboardValue(string fieldName, IComparable additionalInfo, IComparable value);

		IComparable GetValueFromBlackboard(string fieldName, IComparable additionalInfo);
	}
}
