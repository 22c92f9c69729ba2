/*
 * Builds a snapshot of the kingdom's recruiter, researcher and builder queues from pending tasks
 * and game config. The constructor copies current and maximum worker counts, wraps each pending
 * task in a QueueItem priced with the speedup ratio for its queue kind, and sorts each queue by
 * time remaining. Counts are captured once, so the CanAdd properties and next-cost methods reflect
 * the state at construction, and the sort order is fixed then even though QueueItem times keep
 * changing.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
    public class QueueData
    {
        public enum QueueType
        {
            RECRUITER = 1,
            RESEARCHER = 2,
            BUILDER = 3
        }

        /// <summary>
        /// One cost list shared by all three worker kinds, indexed by how many of that kind the
        /// kingdom already has.
        /// </summary>
        private List<int> _queueSlotCosts;

        public QueueData(Kingdom kingdom, TaskQueue pendingTasks, Config gameConfig){

            NumResearchers = kingdom.NumResearchers;
            NumBuilders = kingdom.NumBuilders;
            NumRecruiters = kingdom.NumRecruiters;
            MaxRecruiters = gameConfig.MaxRecruiters;
            MaxResearchers = gameConfig.MaxResearchers;
            MaxBuilders = gameConfig.MaxBuilders;
            _queueSlotCosts = gameConfig.QueueSlotCosts;

            //Populate Queue Objects
            RecruiterQueue = BuildRecruitQueue(pendingTasks, gameConfig.SpeedupConfig);
            ResearcherQueue = BuildResearchQueue(pendingTasks, gameConfig.SpeedupConfig);
            BuilderQueue = BuildBuildQueue(pendingTasks, gameConfig.SpeedupConfig);

            //Sort all the queues
            RecruiterQueue.Sort(new QueueItemComparer());
            BuilderQueue.Sort(new QueueItemComparer());
            ResearcherQueue.Sort(new QueueItemComparer());
        }

        public List<QueueItem> BuilderQueue { get; private set; }
        public List<QueueItem> RecruiterQueue { get; private set; }
        public List<QueueItem> ResearcherQueue { get; private set; }

        public int NumResearchers { get; private set; }
        public int NumBuilders { get; private set; }
        public int NumRecruiters { get; private set; }

        public int MaxBuilders { get; private set; }
        public int MaxResearchers { get; private set; }
        public int MaxRecruiters { get; private set; }

        public bool CanAddResearchers { get { return NumResearchers < MaxResearchers; } }
        public bool CanAddBuilders { get { return NumBuilders < MaxBuilders; } }
        public bool CanAddRecruiters { get { return NumRecruiters < MaxRecruiters; } }

        /// <summary>
        /// Returns the TaskId of the first research item with the given ItemId, or -1 when none
        /// matches; the build lookup below works the same way.
        /// </summary>
        public int GetResearchTaskById(int itemId)
        {
            foreach(QueueItem item in ResearcherQueue)
            {
                if(item.ItemId == itemId)
                {
                    return item.TaskId;
                }
            }
            return -1;
        }
        public int GetBuildTaskById(int itemId)
        {
            foreach (QueueItem item in BuilderQueue)
            {
                if (item.ItemId == itemId)
                {
                    return item.TaskId;
                }
            }
            return -1;
        }

        /// <summary>
        /// The index is the current count: with NumRecruiters at 2 the cost is _queueSlotCosts[2],
        /// the third entry. Throws InvalidOperationException once the count reaches the maximum,
        /// and ArgumentOutOfRangeException if the cost list is shorter than the count.
        /// </summary>
        public int GetNextRecruiterCost()
        {
            if (CanAddRecruiters)
            {
                return _queueSlotCosts[NumRecruiters];
            }
            throw new System.InvalidOperationException("Cannot get cost for next recruiter, max recrutiers already reached");
        }

        public int GetNextResearcherCost()
        {
            if (CanAddResearchers)
            {
                return _queueSlotCosts[NumResearchers];
            }
            throw new System.InvalidOperationException("Cannot get cost for next researcher, max researchers already reached");
        }

        public int GetNextBuilderCost()
        {
            if (CanAddBuilders)
            {
                return _queueSlotCosts[NumBuilders];
            }
            throw new System.InvalidOperationException("Cannot get cost for next builder, max builders already reached");
        }

        /// <summary>
        /// Research items are priced with EquipmentCost, recruits with SpawnCost and upgrades with
        /// Tier1UpgradeCost.
        /// </summary>
        private List<QueueItem> BuildResearchQueue(TaskQueue queue, SpeedupConfig speedupConfig){
            List<QueueItem> queueItems = new List<QueueItem>();
            foreach(PendingTask task in queue.Research)
            {
                queueItems.Add(new QueueItem(task, speedupConfig.EquipmentCost));
            }

            return queueItems;
        }
 
        private List<QueueItem> BuildRecruitQueue(TaskQueue queue, SpeedupConfig speedupConfig){
            List<QueueItem> queueItems = new List<QueueItem>();
            foreach(PendingTask task in queue.Recruitment){
                queueItems.Add(new QueueItem(task, speedupConfig.SpawnCost));
            }
            return queueItems;
        }

        private List<QueueItem> BuildBuildQueue(TaskQueue queue, SpeedupConfig speedupConfig) {
            List<QueueItem> queueItems = new List<QueueItem>();
            foreach(PendingTask task in queue.Upgrades) {
                QueueItem tempQueueItem = new QueueItem(task, speedupConfig.Tier1UpgradeCost);
                // The district service is fetched from the context for each task, and its upgrade
                // name becomes the item's StringIdentifier.
                IDistrictService districtService = (IDistrictService) KotrContext.Instance.Services.GetService(KotrContext.ServiceType.DISTRICT_SERVICE);
                tempQueueItem.StringIdentifier = districtService.GetUpgradeName(task.DistrictId, task.ItemId);
                queueItems.Add(tempQueueItem);
            }
            return queueItems;
        }

        /// <summary>
        /// Puts items with less time remaining first. When both have none left, the earlier local
        /// start comes first; this branch never returns 0, so equal start times place x after y.
        /// </summary>
        private class QueueItemComparer : IComparer<QueueItem> {

            public int Compare(QueueItem x, QueueItem y)
            {
                if (x.TimeRemaining == y.TimeRemaining && x.TimeRemaining == 0)
                {
                    return (x.StartTimeLocal < y.StartTimeLocal) ? -1 : 1;
                }
                else {
                    // E.g. 5000 ms and 2000 ms give 3000, so the second item sorts first.
                    return (int)(x.TimeRemaining - y.TimeRemaining);
                }
            }
        }
    }
}
