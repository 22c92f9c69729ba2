/*
 * Wraps one pending task with timing and speedup pricing computed on demand. The start time is
 * kept in server time and converted to local on each read; TimeRemaining, Progress and
 * GoldCompletionCost all recompute from the current clock, with the task duration counted in
 * seconds.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using System;

namespace Belvevik.Kotr.Model
{
    public class QueueItem
    {
        public QueueItem(PendingTask task, float goldTimeRatio) {
            ItemCount = task.ItemCount;
            TaskId = task.TaskId;
            ItemId = task.ItemId;
            _goldTimeRatio = goldTimeRatio;
            StartTimeServer = task.StartTimeServer;
            _duration = task.Duration;
            DistrictId = task.DistrictId;
        }

        public CustomDateTime StartTimeServer { get; private set; }
        public CustomDateTime StartTimeLocal { get { return ServerSync.ServerToLocal(StartTimeServer);  } }
        public int TaskId { get; private set; }
        public int ItemId { get; private set; }
        public string DistrictId { get; internal set; }
        public string StringIdentifier { get; internal set; }

        /// <summary>
        /// Milliseconds from now until local start plus duration, clamped at zero once the task is
        /// due.
        /// </summary>
        public long TimeRemaining {
            get {
                CustomDateTime next = StartTimeLocal + CustomTimeSpan.FromSeconds(_duration);
                CustomTimeSpan msLeft = next - KotrContext.Instance.DateTimeFactory.UtcNow;
                return Math.Max(0, msLeft.TotalMilliseconds);
            }
        }

        public float Progress {
            get {
                CustomDateTime now = KotrContext.Instance.DateTimeFactory.UtcNow;
                CustomDateTime next = StartTimeLocal + CustomTimeSpan.FromSeconds(_duration);
                CustomTimeSpan msLeft = next - now;
                if (msLeft.Ticks > 0) {
                    // Fraction still left, capped at 1 for tasks whose start lies ahead; e.g. a
                    // 100 s task with 25000 ms left gives 0.25, so Progress is 0.75.
                    float tempProg = Math.Min(1f, msLeft.TotalMilliseconds / 1000f / _duration);
                    return 1 - tempProg;
                }
                else {
                    // At or past the end time the task counts as complete.
                    return 1;
                }
            }
        }

        public int ItemCount { get; private set; }

        /// <summary>
        /// Rounds the remaining time to whole seconds before pricing it with this queue's ratio;
        /// Math.Round rounds halves to even, so 1500 ms and 2500 ms both give 2.
        /// </summary>
        public int GoldCompletionCost { get { return Utils.GetSpeedupCost((int) Math.Round(TimeRemaining / (float)1000), _goldTimeRatio); } }

        private long _duration;
        private float _goldTimeRatio;
    }
}
