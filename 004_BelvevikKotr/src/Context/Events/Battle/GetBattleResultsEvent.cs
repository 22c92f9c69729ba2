/*
 * Requests the battle reports in the index range from StartIndex to EndIndex, both fixed at
 * construction.
 */
namespace Belvevik.Kotr.Context.Events.Battle
{
	using Belvevik.RoboPuppy;

	public class GetBattleResultsEvent : Event
	{
		public int EndIndex
		{
			get;
			protected set;
		}

		public int StartIndex
		{
			get;
			protected set;
		}

		public GetBattleResultsEvent(int startIndex, int endIndex) : base("GET_BATTLE_REPORTS")
		{
			this.StartIndex = startIndex;
			this.EndIndex = endIndex;
		}
	}
}
