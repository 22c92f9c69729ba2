/*
 * Event CONQUER_SHRINE_TILE pairing a commander id with a TravelPath; both are kept as given, the
 * path by reference.
 */
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.ShrineTiles.Events
{
    public partial class ConquerTileEvent : Event
    {
        private int _commanderId;
        private TravelPath _travelPath;

        public ConquerTileEvent(int commanderId, TravelPath travelPath) : base("CONQUER_SHRINE_TILE")
        {
            _commanderId = commanderId;
            _travelPath = travelPath;
        }
    }
}
