/*
 * Sends a disband_troops request whose JSON body names one unit id and a count to disband, both
 * taken from a DisbandMilitaryEvent. The reply's content is ignored, and the
 * DisbandMilitaryResponseEvent carries only whether the call had errors.
 */
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller
{
    /// <summary>
    /// sends a disband request
    /// </summary>
    public class DisbandMilitaryUnitsCommand : BaseNetCommand
    {
        public DisbandMilitaryUnitsCommand(BaseNetContext context)
            : base(context)
        {
        }

        public override string GetPath()
        {
            return "disband_troops";
        }

        public override string GetRequestBody(Event evt)
        {
            DisbandMilitaryEvent f = (DisbandMilitaryEvent)evt;
            JsonNode request = new JsonNode(JsonNode.Type.OBJECT);
            // The body holds a single unit_id, so disbanding several unit types takes one event
            // per type.
            request.AddField("unit_id", f.UnitId);
            request.AddField("count", f.Count);
            return request.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            DisbandMilitaryResponseEvent ncrEvt = new DisbandMilitaryResponseEvent(hasErrors);
            return ncrEvt;
        }
    }
}
