/*
 * Reply to race selection, carrying only the error flag.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class RaceSelectResponseEvent : ResponseEvent
	{
		public RaceSelectResponseEvent(bool hasErrors) : base("SELECT_RACE_RESPONSE", hasErrors)
		{
		}
	}
}
