/*
 * Requests one more slot in the queue of the given QueueType. The response reports only whether
 * errors occurred.
 */
using Belvevik.RoboPuppy;
using static Belvevik.Kotr.Model.QueueData;

namespace Belvevik.Kotr.Context.Events
{
	public class UnlockQueueSlotEvent :Event 
	{
		#region Properties
		public QueueType Queue{ get; protected set;}
		#endregion
		public UnlockQueueSlotEvent(QueueType queue) : base("unl_q_slot")
		{
			Queue = queue;
		}
	}
	
	public class UnlockQueueSlotResponseEvent : ResponseEvent
	{
		public UnlockQueueSlotResponseEvent(bool hasErrors) : base("unl_q_slot_r", hasErrors){}
	}
}
