/*
 * Event with id "set_army_n" pairing a commander id with the new army name given.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events
{
	public partial class SetArmyNameEvent : Event
	{
		private int _commanderId;
		private string _name;

		public SetArmyNameEvent(int commanderId, string name) : base("set_army_n")
		{
			_commanderId = commanderId;
			_name = name;
		}
	}
}
