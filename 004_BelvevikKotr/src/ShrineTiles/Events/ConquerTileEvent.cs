/*
 * Exposes the commander and travel path of a tile-conquest event through read-only properties.
 */
#region

using Belvevik.Kotr.Model.WorldMap;
using Belvevik.RoboPuppy;

#endregion

namespace Belvevik.Kotr.ShrineTiles.Events
{
    public partial class ConquerTileEvent : Event
    {
        public int CommanderId
        {
            get { return _commanderId; }
        }

        /// <summary>
        /// Returns the stored path object, so every reader sees the same instance.
        /// </summary>
        public TravelPath Path
        {
            get { return _travelPath; }
        }
    }
}
