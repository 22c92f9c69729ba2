/*
 * Sends a create_kingdom request whose JSON body holds only the kingdom_name from a
 * CreateKingdomEvent. It answers with a CreateKingdomResponseEvent that carries only whether the
 * call had errors, and the reply's contents are not read.
 */
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller
{
    public class CreateKingdomCommand : BaseNetCommand
    {

        public CreateKingdomCommand(BaseNetContext context)
            : base(context)
        {

        }

        public override string GetPath()
        {
            return "create_kingdom";
        }

        public override string GetRequestBody(Event evt)
        {
            CreateKingdomEvent cne = (CreateKingdomEvent)evt;
            JsonNode jn = new JsonNode(JsonNode.Type.OBJECT);
            jn.AddField("kingdom_name", cne.Name);
            return jn.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            CreateKingdomResponseEvent crEvt = new CreateKingdomResponseEvent(hasErrors);
            return crEvt;
        }
    }
}
