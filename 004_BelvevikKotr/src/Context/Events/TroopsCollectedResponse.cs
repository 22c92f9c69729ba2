/*
 * Troop collection response; it takes the same arguments as the started response but uses a
 * different event id.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class TroopsCollectedResponse : RecruitmentResponse
	{
		public TroopsCollectedResponse(int taskId, int unitId, int amount) : base("c_tro", taskId, unitId, amount) {}
	}
}
