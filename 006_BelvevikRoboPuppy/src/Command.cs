/*
 * Base type for actions the event bus runs on a mapped event type.
 */
namespace Belvevik.RoboPuppy
{
	public abstract class Command
	{
		public abstract void Execute(Event evt);
	}
}
