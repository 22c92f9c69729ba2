/*
 * Defines the request event that carries a commander id for recalling a stationed squad, and its
 * matching response event, which only reports whether errors occurred. Each event is tagged with
 * its EventTypes name.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.ResourceTiles.Events;
using UnityEngine;

namespace Belvevik.Kotr.ResourceTiles.Events
{
    public class RecallStationedCommanderEvent : RoboPuppy.Event
    {
        public RecallStationedCommanderEvent(int commanderId)
            : base(EventTypes.RECALL_STATIONED_SQUAD.ToString())
        {
            CommanderId = commanderId;
        }

        public int CommanderId { get; set; }
    }

    public class RecallStationedSquadResponseEvent : ResponseEvent
    {
        public RecallStationedSquadResponseEvent(bool hasErrors)
            : base(EventTypes.RECALL_STATIONED_SQUAD_RESPONSE.ToString(), hasErrors)
        {

        }
    }
}
