/*
 * Sends a start-task request for one queue and turns the reply into a queue-specific started
 * event. GetRequestBody casts the event to AsyncTaskEvent and writes queue, item, district and
 * amount. GetResponseEvent reads handler_response, parses new_task into a PendingTask, and picks
 * the event type from the queue number the server returns.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller {
    public class AsyncTaskCommand : BaseNetCommand {

        public AsyncTaskCommand(BaseNetContext context) : base (context) {}

        public override string GetPath () {
            return "start_task";
        }
        public override string GetRequestBody (Event evt) {
            AsyncTaskEvent taskEvent = (AsyncTaskEvent) evt;
            JsonNode node = new JsonNode(JsonNode.Type.OBJECT);
            // The queue goes out as its integer value; GetResponseEvent casts the returned integer
            // back to the same enum.
            node.AddField("queue_id", (int)taskEvent.Queue);
            node.AddField ("item_id", taskEvent.ItemId);
            node.AddField ("district_id", taskEvent.DistrictId);
            node.AddField ("amount", taskEvent.Amount);
            return node.print ();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger) {
            JsonNode result = responseData.GetField ("handler_response");
            Model.PendingTask pendingTask = Model.PendingTask.FromJson (result.GetField("new_task"));
            Model.QueueData.QueueType queue = (Model.QueueData.QueueType) result.GetField("queue").i;
            switch (queue) {
            case Model.QueueData.QueueType.BUILDER :
                return new UpgradeStartedResponse (pendingTask.TaskId, pendingTask.ItemId, pendingTask.DistrictId);
            case Model.QueueData.QueueType.RECRUITER :
                // A recruiter task with ItemId 0 is reported as worker recruitment; any nonzero
                // ItemId yields a troop event that also carries the task's item count.
                if (pendingTask.ItemId == 0) {
                    return new WorkerRecruitmentStartedResponse (pendingTask.TaskId);
                } else {
                    return new TroopRecruitmentStartedResponse (pendingTask.TaskId, pendingTask.ItemId, pendingTask.ItemCount);
                }
            case Model.QueueData.QueueType.RESEARCHER :
                return new ResearchStartedResponse (pendingTask.TaskId, pendingTask.ItemId);
            // Queue types other than builder, recruiter and researcher produce no event, and the
            // method returns null.
            default:
                break;
            }
            return null;
        }
    }
}
