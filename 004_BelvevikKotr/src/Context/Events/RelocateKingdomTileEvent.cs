/*
 * Requests moving the kingdom to a map point; TileX and TileY read the stored point's coordinates
 * on each access.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Model.WorldMap;
	using Belvevik.RoboPuppy;

	public class RelocateKingdomTileEvent : Event
	{
		private Belvevik.Kotr.Model.WorldMap.MapPoint _location;

		public int TileX
		{
			get
			{
				return this._location.X;
			}
		}

		public int TileY
		{
			get
			{
				return this._location.Y;
			}
		}

		public RelocateKingdomTileEvent(Belvevik.Kotr.Model.WorldMap.MapPoint location) : base("RELOCATE_KINGDOM_TILE")
		{
			this._location = location;
		}
	}
}
