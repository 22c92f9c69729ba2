/*
 * Research responses share one abstract base that stores a task id and an item id. The two
 * concrete subclasses differ only in the event id string they pass up.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class ResearchCollectedResonse : ResearchResponse
	{
		public ResearchCollectedResonse(int taskId, int itemId) : base("c_res", taskId, itemId) {}
	}
	
	public abstract class ResearchResponse : ResponseEvent
	{
		private int _taskId;
		private int _itemId;
		private int TaskId { set { _taskId = value; } }
		private int ItemId { set { _itemId = value; } }
		public ResearchResponse(string eventId, int taskId, int itemId) : base(eventId) {
			ItemId = itemId;
			TaskId = taskId;
		}
	}
	
	public class ResearchStartedResponse : ResearchResponse
	{
		public ResearchStartedResponse(int taskId, int itemId) : base("s_res", taskId, itemId) {}
	}

}
