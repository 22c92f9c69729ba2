/*
 * Response with only an error flag, under the event id "set_army_n_r".
 */
namespace Belvevik.Kotr.Context.Events
{
	public class SetArmyNameResponseEvent : ResponseEvent
	{
		public SetArmyNameResponseEvent(bool hasErrors) : base("set_army_n_r", hasErrors) {}
	}
}
