namespace Belvevik.Kotr.View.Shared.UI.Queues
{
	/// <summary>
	/// A queue row is idle, has a task in progress, or has a finished task to collect.
	/// </summary>
	public enum SlotRowState
	{
		IDLE,
		IN_PROGRESS,
		TO_COLLECT
	}
}
