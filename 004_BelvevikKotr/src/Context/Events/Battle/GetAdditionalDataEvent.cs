/*
 * Response event that wraps another response event and passes it on under the
 * GET_ADDITIONAL_REPORT_DATA type.
 */
namespace Belvevik.Kotr.Context.Events.Battle
{
	public class GetAdditionalDataEvent : ResponseEvent
	{
		public ResponseEvent WrappedEvent
		{
			get;
			protected set;
		}

		public GetAdditionalDataEvent(ResponseEvent wrappedEvent) : base("GET_ADDITIONAL_REPORT_DATA")
		{
			this.WrappedEvent = wrappedEvent;
		}
	}
}
