/*
 * Lists resource-tile event kinds, which pair each request with its response or error response.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.ResourceTiles.Events {
    public enum EventTypes {
        INITIATE_ATTACK,
        CONQUER_RESOURCE_TILE,
        CONQUER_RESOURCE_TILE_RESPONSE,
        CONQUER_RESOURCE_TILE_ERROR_RESPONSE,
        RECALL_STATIONED_SQUAD,
        RECALL_STATIONED_SQUAD_RESPONSE,
        }
}
