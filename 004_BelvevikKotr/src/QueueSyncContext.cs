using System.Security.Principal;

using System.Threading;

using Debug = UnityEngine.Debug;

/// <summary>
/// Synchronization context that queues posted callbacks together with their state
/// so that they can be run later by whoever drains the queue.
/// </summary>
public class QueueSyncContext : SynchronizationContext
{

	/// <summary>
	/// The queue is supplied by the caller, so several contexts can share one queue and whoever
	/// drains it decides which thread runs the callbacks.
	/// </summary>
	private readonly ConcurrentQueue<QueueSyncContext.CallBackData> queue;

	public QueueSyncContext (ConcurrentQueue<QueueSyncContext.CallBackData> queue)
	{
		this.queue = queue;
	}

	/// <summary>
	/// Post only enqueues and returns at once; the callback runs when the queue is drained. Send is
	/// not overridden.
	/// </summary>
	public override void Post(SendOrPostCallback d, object state)
	{
		this.queue.Enqueue(new QueueSyncContext.CallBackData(state, d));
	}

	/// <summary>
	/// Holds a callback with the state to pass back to it when the queue is drained.
	/// </summary>
	public class CallBackData
	{
		public object obj;
		public SendOrPostCallback callback;

		public CallBackData(object result, SendOrPostCallback sendOrPostCallback)
		{
			this.obj = result;
			this.callback = sendOrPostCallback;
		}

	}
}
