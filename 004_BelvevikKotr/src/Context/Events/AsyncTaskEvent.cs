/*
 * Starts a queued task for an item on a given queue in a district, with an amount.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Model;
	using Belvevik.RoboPuppy;

	public class AsyncTaskEvent : Event
	{
		public int Amount
		{
			get;
			protected set;
		}

		public string DistrictId
		{
			get;
			protected set;
		}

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

		/// <summary>
		/// Chains to the full constructor with an amount of 1, so callers queueing a single item
		/// can leave the amount out.
		/// </summary>
		public AsyncTaskEvent(QueueData.QueueType queue, int itemId, string district) : this(queue, itemId, district, 1)
		{
		}

		public AsyncTaskEvent(QueueData.QueueType queue, int itemId, string district, int amount) : base("async")
		{
			this.Queue = queue;
			this.ItemId = itemId;
			this.DistrictId = district;
			this.Amount = amount;
		}
	}
}
