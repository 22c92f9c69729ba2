/*
 * One event type covers every alliance change, with the kind of change selected by Request.
 */
namespace Belvevik.Kotr.Context.Events.Info
{
	using Belvevik.RoboPuppy;

	public class ModifyAllianceEvent : Event
	{
		public string AllianceId
		{
			get;
			set;
		}

		public string AllianceName
		{
			get;
			set;
		}

		public string NewUserId
		{
			get;
			set;
		}

		public AllianceRequest Request
		{
			get;
			set;
		}

		/// <summary>
		/// The optional fields default to null, and callers fill only the one their request needs:
		/// create sets the name, join sets the alliance id.
		/// </summary>
		public ModifyAllianceEvent(AllianceRequest request, string allianceId = null, string allianceName = null, string newUserId = null) : base("ALLIANCE_MODIFY")
		{
			this.Request = request;
			this.AllianceName = allianceName;
			this.AllianceId = allianceId;
			this.NewUserId = newUserId;
		}
	}
}
