/*
 * Recruitment-started response that passes the task id, unit id and amount on to
 * RecruitmentResponse.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class TroopRecruitmentStartedResponse : RecruitmentResponse
	{
		public TroopRecruitmentStartedResponse(int taskId, int unitId, int amount) : base("s_t_rec", taskId, unitId, amount) {}
	}
}
