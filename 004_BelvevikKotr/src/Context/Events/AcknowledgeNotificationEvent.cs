/*
 * Requests acknowledgement of one or more notifications, identified by uuid.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.RoboPuppy;
	using System.Collections.Generic;

	public class AcknowledgeNotificationEvent : Event
	{
		/// <summary>
		/// A single uuid is wrapped in a one-item list, so handlers always read a list.
		/// </summary>
		public AcknowledgeNotificationEvent(string notificationUuid) : base("ACKNOWLEDGE_NOTIFICATION")
		{
			this.NotificationUuidList = new List<string>(1);
			this.NotificationUuidList.Add(notificationUuid);
		}

		/// <summary>
		/// Keeps the caller's list itself, so changes made to it afterwards show up in the event.
		/// </summary>
		public AcknowledgeNotificationEvent(List<string> notificationUuidList) : base("ACKNOWLEDGE_NOTIFICATION")
		{
			this.NotificationUuidList = notificationUuidList;
		}

		public List<string> NotificationUuidList
		{
			get;
			protected set;
		}
	}
}
