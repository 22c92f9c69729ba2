/*
 * Reply to a battle report request, carrying either the results or only an error flag.
 */
namespace Belvevik.Kotr.Context.Events.Battle
{
	using Belvevik.Kotr.Context;
	using Belvevik.Kotr.Context.Events;
	using Belvevik.Kotr.Model;

	public class GetBattleResultsResponseEvent : ResponseEvent
	{
		public BattleResults BattleResults
		{
			get;
			protected set;
		}

		/// <summary>
		/// Success path: hasErrors is passed as false.
		/// </summary>
		public GetBattleResultsResponseEvent(BattleResults battleResults) : base("GET_BATTLE_REPORTS_RESPONSE", false)
		{
			this.BattleResults = battleResults;
		}

		/// <summary>
		/// Error path: BattleResults stays null, so readers check the error flag first.
		/// </summary>
		public GetBattleResultsResponseEvent(bool hasErrors) : base("GET_BATTLE_REPORTS_RESPONSE", hasErrors)
		{
		}
	}
}
