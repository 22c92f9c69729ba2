/*
 * A static grid request lists MapPoint chunks. Its response carries no data beyond its error flag.
 */
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model.WorldMap;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Events.WorldMap
{
	public class GetStaticGridEvent : Event
	{
		public GetStaticGridEvent(List<MapPoint> chunks) : base("GET_STATIC_GRID")
		{
			Chunks = chunks;
		}
		
		/// <summary>
		/// Chunks has a public setter, so the list can be replaced after construction.
		/// </summary>
		public List<MapPoint> Chunks { get; set; }
	}

	public class GetStaticGridResponseEvent : ResponseEvent
	{
		public GetStaticGridResponseEvent() : base("GET_STATIC_GRID_RESPONSE", false){}
		public GetStaticGridResponseEvent(bool hasErrors) : base("GET_STATIC_GRID_RESPONSE", hasErrors){}
	}
}
