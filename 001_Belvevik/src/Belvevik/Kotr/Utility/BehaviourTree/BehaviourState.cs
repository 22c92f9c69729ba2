namespace Belvevik.Kotr.Utility.BehaviourTree
{
	/// <summary>
	/// Result of one tick of a node. BTN_FAILURE_DONT_RETRY is a failure that retry nodes must not
	/// run again.
	/// </summary>
	public enum BehaviourState
	{
		BTN_SUCCESS,
		BTN_FAILURE,
		BTN_RUNNING,
		BTN_FAILURE_DONT_RETRY
	}
}
