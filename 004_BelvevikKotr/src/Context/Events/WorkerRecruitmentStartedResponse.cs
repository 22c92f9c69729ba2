/*
 * Worker recruitment passes unit id 0 and amount 1 in the positions where troop responses pass
 * unitId and amount.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class WorkerRecruitmentStartedResponse : RecruitmentResponse
	{
		public WorkerRecruitmentStartedResponse(int taskId) : base("s_w_rec", taskId, 0, 1) {}
	}
}
