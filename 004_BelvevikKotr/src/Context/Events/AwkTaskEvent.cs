/*
 * Names a task on a queue by id; the taskId argument is stored in ItemId, under the awk_async
 * type.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Model;
	using Belvevik.RoboPuppy;

	public class AwkTaskEvent : Event
	{
		public int ItemId
		{
			get;
			protected set;
		}

		public QueueData.QueueType Queue
		{
			get;
			protected set;
		}

		public AwkTaskEvent(QueueData.QueueType queue, int taskId) : base("awk_async")
		{
			this.Queue = queue;
			this.ItemId = taskId;
		}
	}
}
