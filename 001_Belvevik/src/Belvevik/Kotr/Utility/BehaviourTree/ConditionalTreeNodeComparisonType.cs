namespace Belvevik.Kotr.Utility.BehaviourTree
{
	/// <summary>
	/// How a conditional node compares the blackboard value (left) with its own value (right).
	/// </summary>
	public enum ConditionalTreeNodeComparisonType
	{
		EQUAL,
		NOT_EQUAL,
		GREATER_THAN,
		GREATER_THAN_OR_EQUAL,
		LESS_THAN,
		LESS_THAN_OR_EQUAL
	}
}
