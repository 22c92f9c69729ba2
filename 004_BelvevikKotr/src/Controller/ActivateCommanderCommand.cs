/*
 * Sends a commander activation to the activate_commander endpoint: the commander id, slot index
 * and defensive flag. It reads the activated commander id back from handler_response.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using System;

namespace Belvevik.Kotr.Controller
{
    public class ActivateCommanderCommand : BaseNetCommand
    {
        public ActivateCommanderCommand(BaseNetContext context) 
            : base(context)
        {
        }

        public override string GetPath()
        {
            return "activate_commander";
        }

        public override string GetRequestBody(Event evt)
        {
            ActivateCommanderEvent nEvt = (ActivateCommanderEvent)evt;
            // The field names are the keys put in the request body, so renaming one changes what
            // is sent.
            JsonNode req = new JsonNode(JsonNode.Type.OBJECT);
            req.AddField("commander_id", nEvt.CommanderId);
            req.AddField("slot_idx", nEvt.SlotIndex);
            req.AddField("defensive", nEvt.Defensive);
            return req.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            // The field is looked up before the error check; on success its commander_id is read
            // as an integer.
            JsonNode handler_response = responseData.GetField("handler_response");
            // An error reply may carry no handler_response, so it reports a default id of 0.
            return new ActivateCommanderResponseEvent(hasErrors ? 0 : handler_response["commander_id"].i, hasErrors);
        }
    }
}
