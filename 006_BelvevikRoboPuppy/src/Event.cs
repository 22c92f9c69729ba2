/*
 * Carries an event's routing type plus a fresh GUID string, so two events of the same type still
 * have distinct IDs.
 */
using System;

namespace Belvevik.RoboPuppy
{
	public class Event : IEvent
	{
		protected string _type;
		private string _id;

		public Event (string type)
		{
			_type = type;
			_id = System.Guid.NewGuid().ToString();
		}

		public string Type 
		{
			get
			{
				return _type;
			}
		}

		public string ID
		{
			get
			{
				return _id;
			}
		}
	}
}
