/*
 * The scout request names a target user, and the response wraps the ScoutReport it was built with.
 */
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model.Scouting;

namespace Belvevik.Kotr.Context.Events
{
	public class SendScoutEvent : Event
	{
		public SendScoutEvent(string targetUserId) : base("SEND_SCOUT")
		{
			TargetUserId = targetUserId;
			// ScoutLevel always starts at 0. No constructor takes a level, so only a subclass can
			// change it through the protected setter.
			ScoutLevel= 0;
		}
		
		public string TargetUserId { get; protected set; }
		public int ScoutLevel { get; protected set; }
	}
	
	public class SendScoutResponseEvent : ResponseEvent
	{
		public ScoutReport Report { get; private set; } 
		
		public SendScoutResponseEvent(ScoutReport report) : base("SEND_SCOUT_RESPONSE")
		{
			Report = report;
		}
	}
}
