/*
 * Request event naming the commander and route for a resource tile conquest, consumed by
 * ConquerResourceTileCommand.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.ShrineTiles;

using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.ResourceTiles.Events {
    public class ConquerResourceTileEvent : Event {
        public ConquerResourceTileEvent(int commanderId, TravelPath path) : base(EventTypes.CONQUER_RESOURCE_TILE.ToString()) {
            CommanderId = commanderId;
            Path = path;
        }

        public int CommanderId { get; set; }
        public TravelPath Path { get; set; }
    }
}
