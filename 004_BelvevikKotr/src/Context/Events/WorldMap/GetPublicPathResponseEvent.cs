/*
 * Public paths response with no payload and its error flag fixed to false.
 */
using Belvevik.Kotr.Model.WorldMap;

namespace Belvevik.Kotr.Context.Events.WorldMap
{
	public class GetPublicPathResponseEvent : ResponseEvent
	{
		public GetPublicPathResponseEvent() : base("GET_PUBLIC_PATHS_RESPONSE", false){}
	}
}
