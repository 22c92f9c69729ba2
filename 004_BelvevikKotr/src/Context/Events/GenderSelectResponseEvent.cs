/*
 * Reply to gender selection, carrying only the error flag.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class GenderSelectResponseEvent : ResponseEvent
	{
		public GenderSelectResponseEvent(bool hasErrors) : base("SELECT_GENDER_RESPONSE", hasErrors)
		{
		}
	}
}
