namespace Belvevik.Kotr.View.Shared.UI.Queues
{
	/// <summary>
	/// Called with the row's task when a queue column's speed-up or collect button is clicked.
	/// </summary>
	public delegate void OnSpeedupSlot(int taskId, int goldCost, BuildColumnType type);
	public delegate void OnCollectNowSlot(int taskId, BuildColumnType type);
}
