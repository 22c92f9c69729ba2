/*
 * Event raised when a conquer request fails; it also declares an error code constant that this
 * class does not read itself.
 */
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.ResourceTiles.Events {
    public class ConquerResourceTileErrorResponseEvent : ResponseEvent {
        public const string RESOURCE_TILE_DOES_NOT_EXIST_ERROR_CODE = "RT_1";

        public ConquerResourceTileErrorResponseEvent(bool hasErrors) : base(EventTypes.CONQUER_RESOURCE_TILE_ERROR_RESPONSE.ToString(), hasErrors) {
        }
    }
}
