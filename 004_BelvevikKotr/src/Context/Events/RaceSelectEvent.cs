/*
 * Event SELECT_RACE carrying the chosen race string from its caller.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events
{
	public partial class RaceSelectEvent : Event
	{
		private string _race;

		public RaceSelectEvent(string race) : base("SELECT_RACE")
		{
			_race = race;
		}
	}
}
