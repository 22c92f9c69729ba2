/*
 * Reply to an alliance change, built with or without an explicit error flag.
 */
namespace Belvevik.Kotr.Context.Events.Info
{
	public class AllianceModifyResponse : ResponseEvent
	{
		public AllianceModifyResponse(bool hasErrors) : base("ALLIANCE_MODIFY_RESPONSE", hasErrors)
		{
		}

		public AllianceModifyResponse() : base("ALLIANCE_MODIFY_RESPONSE")
		{
		}
	}
}
