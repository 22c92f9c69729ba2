/*
 * Every closed type shares the GENERIC_MODEL_UPDATE type string; T only tells the classes apart.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.RoboPuppy;

	public class GenericModelUpdateEvent<T> : Event
	{
		public GenericModelUpdateEvent() : base("GENERIC_MODEL_UPDATE")
		{
		}
	}
}
