/*
 * Reply event for a conquer request, holding only the error flag from the server call.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.ResourceTiles.Events {
    public class ConquerResourceTileResponseEvent : ResponseEvent {
        public ConquerResourceTileResponseEvent(bool hasErrors) : base(EventTypes.CONQUER_RESOURCE_TILE_RESPONSE.ToString(), hasErrors) {
        }
    }
}
