/*
 * Sends a set_kingdom_gender request carrying the event's Gender value as gender_id. It answers
 * with a GenderSelectResponseEvent that holds only the error flag.
 */
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller
{
    /// <summary>
    /// Gender selection command
    /// </summary>
    public class GenderSelectionCommand : BaseNetCommand
    {
        public GenderSelectionCommand(BaseNetContext context)
            : base(context)
        {
        }

        public override string GetPath()
        {
            return "set_kingdom_gender";
        }

        public override string GetRequestBody(Event evt)
        {
            GenderSelectEvent f = (GenderSelectEvent)evt;//sets request parameter gender
            JsonNode request = new JsonNode(JsonNode.Type.OBJECT);
            // The value is passed through as is, and its range is not checked here.
            request.AddField("gender_id", f.Gender);
            return request.print();
        }

        /// <summary>
        /// The reply body is not read, so a listener learns nothing beyond whether the call failed.
        /// </summary>
        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            GenderSelectResponseEvent ncrEvt = new GenderSelectResponseEvent(hasErrors);
            return ncrEvt;
        }
    }
}
