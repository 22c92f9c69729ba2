/*
 * Requests details of one commander belonging to a user, identified by user id and commander id.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.RoboPuppy;

	public class CommanderInfoEvent : Event
	{
		public int CommanderId
		{
			get;
			protected set;
		}

		public string UserId
		{
			get;
			protected set;
		}

		public CommanderInfoEvent(string userId, int commanderId) : base("cmd_info")
		{
			this.UserId = userId;
			this.CommanderId = commanderId;
		}
	}
}
