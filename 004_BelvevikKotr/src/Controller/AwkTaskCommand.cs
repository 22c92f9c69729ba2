/*
 * Sends an awk_task request naming a queue and a task; only the path and request body are
 * overridden, so reply handling is inherited from AsyncCompleteCommand.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller {
    public class AwkTaskCommand : AsyncCompleteCommand
    {
        public AwkTaskCommand (BaseNetContext context) : base(context){ }

        public override string GetPath () {
            return "awk_task";
        }

        public override string GetRequestBody (Event evt) {
            AwkTaskEvent taskEvent = (AwkTaskEvent) evt;
            JsonNode node = new JsonNode(JsonNode.Type.OBJECT);
            node.AddField("queue_id", (int)taskEvent.Queue);
            // The task_id value comes from the event's ItemId field.
            node.AddField ("task_id", taskEvent.ItemId);
            return node.print ();
        }
    }
}
