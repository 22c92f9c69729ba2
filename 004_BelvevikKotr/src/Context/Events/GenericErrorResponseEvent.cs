/*
 * General error reply. Its base flag is passed as false, and the error details travel in the
 * Errors list instead.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Model;
	using System.Collections.Generic;

	public class GenericErrorResponseEvent : ResponseEvent
	{
		public List<KOTRError> Errors
		{
			get;
			private set;
		}

		public GenericErrorResponseEvent(List<KOTRError> errors) : base("ERROR_RESPONSE", false)
		{
			this.Errors = errors;
		}
	}
}
