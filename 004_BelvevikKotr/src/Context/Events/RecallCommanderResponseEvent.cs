/*
 * Reply to a commander recall, carrying only the error flag.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class RecallCommanderResponseEvent : ResponseEvent
	{
		public RecallCommanderResponseEvent(bool hasErrors) : base("rc_cmd_r", hasErrors)
		{
		}
	}
}
