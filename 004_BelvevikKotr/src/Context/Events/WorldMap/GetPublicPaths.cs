/*
 * Public paths request for one MapPoint region; Region is null when the caller passes none.
 */
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model.WorldMap;

namespace Belvevik.Kotr.Context.Events.WorldMap
{
	public class GetPublicPaths : Event
	{
		#region Fields: Region
		public MapPoint Region{ get; protected set;}
		#endregion
		public GetPublicPaths(MapPoint region = null) : base("GET_PUBLIC_PATHS")
		{
			Region = region;
		}
	}
}
