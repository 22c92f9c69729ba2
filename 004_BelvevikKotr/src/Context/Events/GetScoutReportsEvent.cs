/*
 * Requests the scout reports, under the g_rpts type string.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.RoboPuppy;

	public class GetScoutReportsEvent : Event
	{
		public GetScoutReportsEvent() : base("g_rpts")
		{
		}
	}
}
