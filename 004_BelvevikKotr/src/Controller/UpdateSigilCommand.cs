/*
 * Sends sigil data to "update_sigil". The event's SigilData goes under the single field sigil, and
 * the reply only sets the error flag of UpdateSigilResponseEvent.
 */
using Belvevik.Kotr.Context.Events;
using System;

namespace Belvevik.Kotr.Controller
{
	public class UpdateSigilCommand : BaseNetCommand
	{
		public UpdateSigilCommand(BaseNetCommand.BaseNetContext context) : base(context)
		{
		}
		
		public override string GetPath()
        {
            return "update_sigil";
        }

        public override string GetRequestBody(global::Belvevik.RoboPuppy.Event evt)
        {
            UpdateSigilEvent updateSigilEvent = (UpdateSigilEvent)evt;
            JsonNode jsonNode = new JsonNode(JsonNode.Type.OBJECT);
            jsonNode.AddField("sigil", updateSigilEvent.SigilData);
            return jsonNode.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, global::Belvevik.RoboPuppy.Event trigger)
        {
            return new UpdateSigilResponseEvent(hasErrors);
        }
	}
}
