/*
 * Builds a deactivate_commander request from a DeactivateCommanderEvent, sending its commander ids
 * as a JSON array plus the defensive flag. It answers with a DeactivateCommanderResponseEvent that
 * carries only a fixed 0 and the error flag.
 */
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller
{
    /// <summary>
    /// Deactivates Commanders
    /// </summary>
    public class DeactivateCommanderCommand : BaseNetCommand
    {
        public DeactivateCommanderCommand(BaseNetContext context)
            : base(context)
        {
        }

        public override string GetPath()
        {
            return "deactivate_commander";
        }

        public override string GetRequestBody(Event evt)
        {
            DeactivateCommanderEvent f = (DeactivateCommanderEvent)evt;

            JsonNode request = new JsonNode(JsonNode.Type.OBJECT);
            JsonNode idList = JsonNode.arr;
            // Each id becomes its own numeric node, so ids 3 and 7 give an array holding 3 and 7.
            // An empty id list sends an empty array.
            foreach (int id in f.CommanderIds)
            {
                JsonNode idNode = new JsonNode(id);
                idList.Add(idNode);
            }
            request.AddField("commander_ids", idList);
            request.AddField("defensive", f.Defensive);
            return request.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            DeactivateCommanderResponseEvent ncrEvt = new DeactivateCommanderResponseEvent(0, hasErrors);
            return ncrEvt;
        }
    }
}
