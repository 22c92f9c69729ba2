/*
 * Wraps a notification in an event whose type string is supplied by the caller.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Model;
	using Belvevik.RoboPuppy;

	public class NotificationEvent : Event
	{
		public Notification Notification
		{
			get;
			protected set;
		}

		public NotificationEvent(string type, Notification note) : base(type)
		{
			this.Notification = note;
		}
	}
}
