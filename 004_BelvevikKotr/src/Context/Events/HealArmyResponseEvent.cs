/*
 * Reply to an army heal request, carrying only the error flag.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Context.Events;
	using Belvevik.Kotr.Model;

	public class HealArmyResponseEvent : ResponseEvent
	{
		public HealArmyResponseEvent(bool hasErrors) : base("heal_army_response", hasErrors)
		{
		}
	}
}
