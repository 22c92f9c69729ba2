namespace Belvevik.Kotr.View.Shared.UI.Queues
{
	/// <summary>
	/// What one queue row shows: the task's title, progress, time left and speed-up cost.
	/// </summary>
	public class BuildSlotRowData
	{
		public BuildColumnType type;
		public SlotRowState state;
		public string title;
		public float progress;
		public long timeRemainingMillis;
		public int speedupCost;
		public int id;
	}
}
