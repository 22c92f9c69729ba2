/*
 * Upgrade responses share an abstract base that holds a task id, an upgrade id and a district id.
 * The started and collected variants differ only in the event id they pass.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class UpgradeCollectedResponse : UpgradeResponse
	{
		public UpgradeCollectedResponse(int taskId, int id, string districtId) : base("c_upg", taskId, id, districtId) {}
	}
	
	public abstract class UpgradeResponse : ResponseEvent
	{
		private int _taskId;
		/// <summary>
		/// Unlike Id and DistrictId, TaskId has only a private setter, so the task id cannot be
		/// read from outside.
		/// </summary>
		private int TaskId { set { _taskId= value; } }
		public int Id { get; private set; }
		public string DistrictId { get; private set; }
		public UpgradeResponse(string eventId, int taskId, int id, string districtId) : base(eventId) {
			Id = id;
			DistrictId = districtId;
			TaskId = taskId;
		}
	}
	
	public class UpgradeStartedResponse : UpgradeResponse
	{
		public UpgradeStartedResponse(int taskId, int id, string districtId) : base("s_upg", taskId, id, districtId) {}
	}
}
