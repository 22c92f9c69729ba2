/*
 * Reply to marking battle reports; the parameterless constructor is shorthand for hasErrors false.
 */
namespace Belvevik.Kotr.Context.Events.Battle
{
	using Belvevik.Kotr.Context.Events;

	public class MarkBattleResultsResponseEvent : ResponseEvent
	{
		public MarkBattleResultsResponseEvent() : base("MARK_BATTLE_REPORTS_RESPONSE", false)
		{
		}

		public MarkBattleResultsResponseEvent(bool hasErrors) : base("MARK_BATTLE_REPORTS_RESPONSE", hasErrors)
		{
		}
	}
}
