/*
 * Shared response handling for commands that complete a queued task. Subclasses supply the path
 * and body; this base reads the completed task and its queue from handler_response and picks the
 * matching response event from the queue type.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller
{
    public abstract class AsyncCompleteCommand : BaseNetCommand
    {
        public AsyncCompleteCommand(BaseNetContext context)
            : base(context)
        {
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            JsonNode handler_response = responseData.GetField("handler_response");
            PendingTask task = PendingTask.FromJson(handler_response.GetField("completed_task"));
            // The queue arrives as an integer and is cast to QueueType, so the numbers must match
            // the enum's values.
            QueueData.QueueType queueType = (QueueData.QueueType)handler_response.GetField("queue").i;

            switch (queueType)
            {
                case QueueData.QueueType.BUILDER:
                    return new UpgradeCollectedResponse(task.TaskId, task.ItemId, task.DistrictId);

                case QueueData.QueueType.RECRUITER:
                    // A recruiter task with ItemId 0 is reported as collected workers; any other
                    // ItemId is reported as collected troops with its count.
                    if (task.ItemId == 0)
                    {
                        return new WorkersCollectedResponse(task.TaskId);
                    }
                    else
                    {
                        return new TroopsCollectedResponse(task.TaskId, task.ItemId, task.ItemCount);
                    }

                case QueueData.QueueType.RESEARCHER:
                    return new ResearchCollectedResonse(task.TaskId, task.ItemId);
                                
                // An unmatched queue value yields null, so the caller gets no event for it.
                default:
                    return null;
            }
        }
    }
}
