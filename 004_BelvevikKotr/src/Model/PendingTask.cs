using System;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// Build task with start time and duration in seconds.
    /// </summary>
    public class PendingTask
    {
        private PendingTask() { }

        public int TaskId { get; private set; }
        public int ItemId { get; private set; }
        public int ItemCount { get; private set; }
        public string DistrictId { get; private set; }

        // start time in server time
        public CustomDateTime StartTimeServer { get; private set; }

        // start time converted to local time
        public CustomDateTime StartTimeLocal
        {
            get
            {
                // Start time shifted to the local clock so it can be compared with local UtcNow.
                return ServerSync.ServerToLocal(this.StartTimeServer);
            }
        }

        public int Duration { get; private set; }

        public float Progress
        {
            get
            {
                // calculate the time left until the task is finished
                CustomTimeSpan timeLeft = this.StartTimeLocal + CustomTimeSpan.FromSeconds(this.Duration) - KotrContext.Instance.DateTimeFactory.UtcNow;
                // if there is time left (not 0) then return a value from 0-1
                if (timeLeft.Ticks > 0)
                {
                    // This is the fraction of time already passed, going from 0 up toward 1, e.g. 30
                    // s left of 120 s gives 0.75; PercentComplete gives the share done.
                    float progress = 1.0f - Math.Min(1.0f, (float)timeLeft.TotalMilliseconds / 1000 / this.Duration);
                    return progress;
                }
                // if there is no time left then return 1.0 (100%)
                return 1;
            }
        }

        public long RemainingTime
        {
            get
            {
                CustomTimeSpan timeLeft = this.StartTimeLocal + CustomTimeSpan.FromSeconds(Duration) - KotrContext.Instance.DateTimeFactory.UtcNow;
                // Milliseconds left, never below 0 once the task should be finished.
                return Math.Max(0, (long)timeLeft.TotalMilliseconds);
            }
        }

        public float PercentComplete
        {
            get
            {
                // RemainingTime is turned into whole seconds first, e.g. 120 s with 30000 ms left
                // gives (120 - 30) / 120 = 0.75. A Duration of 0 divides by zero.
                return  Math.Min(1.0f, (float)(this.Duration - this.RemainingTime / 1000) / (float)this.Duration);
            }
        }

        public static PendingTask FromJson(JsonNode json)
        {

            PendingTask task = new PendingTask()
            {
                TaskId = json.GetField("task_id").i,
                ItemId = json.GetField("item_id").i,
                ItemCount = json.GetField("item_count").i,
                DistrictId = json.GetField("district_name").str,
                Duration = json.GetField("duration").i,
                StartTimeServer = KotrContext.Instance.DateTimeFactory.Parse(json.GetField("start_time").str),
            };

            return task;
        }
    }
}
