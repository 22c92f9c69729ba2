/*
 * Asks to speed up one queued task by naming its QueueType and task id. The task id is exposed as
 * ItemId.
 */
using Belvevik.RoboPuppy;
using static Belvevik.Kotr.Model.QueueData;

namespace Belvevik.Kotr.Context.Events
{
	public class SpeedupTaskEvent : Event
	{
		public SpeedupTaskEvent(QueueType queue, int taskId) : base("s_async")
		{
			Queue = queue;
			ItemId = taskId;
		}
		
		public QueueType Queue { get; protected set; }
		public int ItemId { get; protected set; }
	}
}
