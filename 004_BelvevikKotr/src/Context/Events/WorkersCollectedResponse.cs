/*
 * Worker collection response, which likewise passes unit id 0 and amount 1.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class WorkersCollectedResponse : RecruitmentResponse
	{
		public WorkersCollectedResponse(int taskId) : base("c_wor", taskId, 0, 1) {}
	}
}
