/*
 * Requests pending battles of one type, given as a string and exposed read-only through
 * BattleType.
 */
namespace Belvevik.Kotr.Context.Events.Battle
{
	using Belvevik.RoboPuppy;

	public class GetPendingBattlesEvent : Event
	{
		private string _battleType;

		public string BattleType
		{
			get
			{
				return this._battleType;
			}
		}

		public GetPendingBattlesEvent(string battleType) : base("GET_PENDING_BATTLES")
		{
			this._battleType = battleType;
		}
	}
}
