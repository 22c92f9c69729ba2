/*
 * A sigil update request carries the sigil as one string, stored unchanged. Its response is built
 * from an error flag.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events
{
	public class UpdateSigilEvent : Event
	{
		public UpdateSigilEvent(string sigilData) : base("UPDATE_SIGIL")
		{
			SigilData = sigilData;
		}
		
		#region field: SigilData
		public string SigilData { get; protected set; }
		#endregion
	}
	
	public class UpdateSigilResponseEvent : ResponseEvent
	{
		//No additional data.
		public UpdateSigilResponseEvent(bool hasErrors) : base("UPDATE_SIGIL_RESPONSE", hasErrors) {}
	}
}
