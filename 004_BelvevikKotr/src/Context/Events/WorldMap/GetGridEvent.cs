/*
 * A grid request lists the MapPoint chunks to fetch. The response either wraps a World, in which
 * case hasErrors is false, or carries only an error flag.
 */
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model.WorldMap;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Events.WorldMap
{
	public class GetGridEvent : Event
	{
		public GetGridEvent(List<MapPoint> chunks) : base("GET_GRID")
		{
			Chunks = chunks;
		}
		
		public List<MapPoint> Chunks { get; set; }
	}

	public class GetGridResponseEvent : ResponseEvent
	{
		private World _world;
		
		public GetGridResponseEvent(World world) : base("GET_GRID_RESPONSE",false)
		{
			_world=world;
		}
		
		/// <summary>
		/// World stays null with this constructor, even when hasErrors is false.
		/// </summary>
		public GetGridResponseEvent(bool hasErrors) : base("GET_GRID_RESPONSE", hasErrors)
		{
			_world=null;
		}
		
		public World World 
		{
			get { return _world; }
		}
	}
}
