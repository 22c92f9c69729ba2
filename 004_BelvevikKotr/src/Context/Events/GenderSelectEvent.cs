/*
 * Event SELECT_GENDER carrying the chosen gender as the given string.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events
{
	public partial class GenderSelectEvent : Event
	{
		private string _gender;

		public GenderSelectEvent(string gender) : base("SELECT_GENDER")
		{
			_gender = gender;
		}
	}
}
