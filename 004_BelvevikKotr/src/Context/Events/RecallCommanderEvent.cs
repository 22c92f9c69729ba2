/*
 * Requests recalling one commander, identified by id, under the rc_cmd type.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.RoboPuppy;

	public class RecallCommanderEvent : Event
	{
		public int CommanderId
		{
			get;
			protected set;
		}

		public RecallCommanderEvent(int commanderId) : base("rc_cmd")
		{
			this.CommanderId = commanderId;
		}
	}
}
