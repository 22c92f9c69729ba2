/*
 * Requests healing of one commander's army, identified by commander id.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.RoboPuppy;

	public class HealArmyEvent : Event
	{
		public int CommanderId
		{
			get;
			protected set;
		}

		public HealArmyEvent(int commanderId) : base("heal_army")
		{
			this.CommanderId = commanderId;
		}
	}
}
