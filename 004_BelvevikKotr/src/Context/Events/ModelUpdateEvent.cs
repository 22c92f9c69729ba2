/*
 * Model update event with a fixed type string and no payload.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.RoboPuppy;

	public class ModelUpdateEvent : Event
	{
		public ModelUpdateEvent() : base("MODEL_UPDATE")
		{
		}
	}
}
