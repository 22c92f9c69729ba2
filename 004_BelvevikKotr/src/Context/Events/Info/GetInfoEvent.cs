/*
 * Info request whose type string is chosen by the caller and which carries the ids to look up.
 */
namespace Belvevik.Kotr.Context.Events.Info
{
	using Belvevik.RoboPuppy;
	using System.Collections.Generic;

	public class GetInfoEvent : Event
	{
		public List<string> Ids
		{
			get;
			set;
		}

		public GetInfoEvent(string eventType, List<string> ids) : base(eventType)
		{
			this.Ids = ids;
		}
	}
}
