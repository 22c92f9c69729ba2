/*
 * Unlocks a queue slot. The queue enum is sent to "unlock_queue_slot" as its integer value under
 * queue_id, and the response event reports only hasErrors.
 */
using Belvevik.Kotr.Context.Events;
using System;

namespace Belvevik.Kotr.Controller
{
    public class UnlockQueueSlotCommand : BaseNetCommand
    {

        public UnlockQueueSlotCommand(BaseNetCommand.BaseNetContext context) : base(context)
        {
        }

        public override string GetPath()
        {
            return "unlock_queue_slot";
        }

        public override string GetRequestBody(global::Belvevik.RoboPuppy.Event evt)
        {
            UnlockQueueSlotEvent unlock = (UnlockQueueSlotEvent)evt;
            JsonNode jsonNode = new JsonNode(JsonNode.Type.OBJECT);
            // The int cast ties the value sent to the enum's numeric values, so renumbering Queue
            // changes which queue id is sent.
            jsonNode.AddField("queue_id", (int)unlock.Queue);
            return jsonNode.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, global::Belvevik.RoboPuppy.Event trigger)
        {
            return new UnlockQueueSlotResponseEvent(hasErrors);
        }
    }
}
