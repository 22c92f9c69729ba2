/*
 * Event CREATE_KINGDOM carrying the kingdom name passed to its constructor.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events
{
	public partial class CreateKingdomEvent : Event
	{
		private string _name;

		public CreateKingdomEvent(string name) : base("CREATE_KINGDOM")
		{
			_name = name;
		}
	}
}
