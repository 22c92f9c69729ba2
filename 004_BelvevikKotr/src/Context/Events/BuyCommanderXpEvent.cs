/*
 * Requests buying experience for one commander, identified by id, under the buy_xp type.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.RoboPuppy;

	public class BuyCommanderXpEvent : Event
	{
		public int CommanderId
		{
			get;
			protected set;
		}

		public BuyCommanderXpEvent(int commanderId) : base("buy_xp")
		{
			this.CommanderId = commanderId;
		}
	}
}
