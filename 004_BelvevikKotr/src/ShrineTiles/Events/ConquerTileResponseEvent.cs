/*
 * A response event carrying the conquer shrine tile name and an error flag.
 */
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.ShrineTiles.Events
{
    public class ConquerTileResponseEvent : ResponseEvent
    {
        public ConquerTileResponseEvent(bool hasErrors) : base("CONQUER_SHRINE_TILE_RESPONSE", hasErrors) { }
    }
}
