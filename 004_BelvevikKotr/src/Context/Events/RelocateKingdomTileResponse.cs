/*
 * Reply to a kingdom relocation, carrying only the error flag.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class RelocateKingdomTileResponse : ResponseEvent
	{
		public RelocateKingdomTileResponse(bool hasErrors) : base("RELOCATE_KINGDOM_TILE_RESPONSE", hasErrors)
		{
		}
	}
}
