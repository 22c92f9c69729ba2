/*
 * Sorts the server's pending tasks into lists by purpose. FromJson reads the numeric prefix before
 * each key's first colon as a queue type. Builder tasks go to Upgrades and researcher tasks to
 * Research. Recruiter tasks go to Recruitment and, for the KEEP or CIVIC district, also to
 * MilitaryRecruitment or WorkerRecruitment. The query methods then scan Upgrades linearly, and
 * instances can only come from FromJson because the constructor is private.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
    public class TaskQueue
    {
        private TaskQueue()
        {
            Upgrades = new List<PendingTask>();
            Recruitment = new List<PendingTask>();
            Research = new List<PendingTask>();
            MilitaryRecruitment = new List<PendingTask>();
            WorkerRecruitment = new List<PendingTask>();
        }

        public List<PendingTask> Upgrades { get; private set; }
        public List<PendingTask> Recruitment { get; private set; }
        public List<PendingTask> Research { get; private set; }
        public List<PendingTask> MilitaryRecruitment { get; private set; }
        public List<PendingTask> WorkerRecruitment { get; private set; }

        public static TaskQueue FromJson(JsonNode json)
        {
            var pendingTasks = new TaskQueue();
            
            foreach (string key in json.keys)
            {
                var task = PendingTask.FromJson(json[key]);
                // A key such as "2:abc" gives index 2, which is then cast to QueueType; a prefix
                // that is not an integer makes Int32.Parse throw.
                var queueIndex = System.Int32.Parse(key.Split(':')[0]);
                var queueType = (QueueData.QueueType)queueIndex;

                // Queue types with no case here are dropped, so those tasks appear in no list.
                switch (queueType)
                {
                    case QueueData.QueueType.BUILDER:
                        pendingTasks.Upgrades.Add(task);
                        break;
                    case QueueData.QueueType.RECRUITER:
                        pendingTasks.Recruitment.Add(task);
                        // A recruiter task sits in Recruitment and in at most one of the two
                        // sub-lists; tasks for any other district appear only in Recruitment.
                        if (task.DistrictId == "KEEP")
                        {
                            pendingTasks.MilitaryRecruitment.Add(task);
                        }
                        else if (task.DistrictId == "CIVIC")
                        {
                            pendingTasks.WorkerRecruitment.Add(task);
                        }
                        break;
                    case QueueData.QueueType.RESEARCHER:
                        pendingTasks.Research.Add(task);
                        break;
                    default:
                        break;

                }
            }

            return pendingTasks;        

        }

        /// <summary>
        /// Returns true as soon as any pending upgrade targets the district.
        /// </summary>
        public bool IsUpgrading(string districtId)
        {
            foreach(PendingTask pendingUpgrade in Upgrades)
            {
                if(pendingUpgrade.DistrictId == districtId)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Matches on ItemId rather than district, and returns the first match or null.
        /// </summary>
        public PendingTask GetUpgradeTask(int id)
        {
            return GetTask(id, Upgrades);
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching Upgrades; the list is
        /// empty when nothing matches.
        /// </summary>
        public List<PendingTask> GetDistrictUpgrades(string districtId)
        {
            var tasks = new List<PendingTask>();
            foreach(var task in Upgrades)
            {
                if(task.DistrictId == districtId)
                {
                    tasks.Add(task);
                }
            }

            return tasks;
        }

        //------------------private-----------------------------
        private PendingTask GetTask(int id, List<PendingTask> tasks)
        {
            foreach (PendingTask task in tasks)
            {
                if (task.ItemId == id)
                {
                    return task;
                }
            }
            return null;
        }
    }
}
