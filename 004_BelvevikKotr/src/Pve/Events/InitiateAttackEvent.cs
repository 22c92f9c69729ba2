/*
 * Event carrying the target position, commander and route for a PvE attack, which
 * InitiateAttackCommand reads to build its request.
 */
using Belvevik.RoboPuppy;

using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;

namespace Belvevik.Kotr.Pve.Events {
public class InitiateAttackEvent : Event {
	public InitiateAttackEvent(MapPoint pos, int commanderId, TravelPath path) : base(EventTypes.INITIATE_ATTACK.ToString())
    {
        Position = pos;
        CommanderId = commanderId;
        Path = path;
    }

    public MapPoint Position { get; set; }
    public int CommanderId { get; set; }
    public TravelPath Path { get; set; }
}
}
