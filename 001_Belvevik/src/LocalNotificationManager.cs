/*
 * Schedules device local notifications for builder, recruiter and research queue timers. Awoken
 * creates the mediator and clears pending notifications and the badge; the mediator then calls
 * CreateLocalNotifications on sync and queue-change events. That method clears again, counts the
 * items in each queue whose per-account PlayerPrefs switch is on, sets this count as the badge,
 * and creates one notification per counted item through CrossComs. The switch keys come from
 * SettingsPanel format strings filled with the account id, and a missing switch counts as enabled.
 */
using UnityEngine;

using System.Collections.Generic;

using Belvevik.RoboPuppy;

using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Events;


public class LocalNotificationManager : MediatedUi
{
    private static readonly string LocalCampaignToken = "YOUR_LOCAL_CAMPAIGN_TOKEN";

    protected override void Awoken()
    {
        base.Awoken();

        // The mediator has to exist before anything below calls GetAccountId or GetQueueData
        // through it.
        this._mediator = new LocalNotificationManagerMediator(this);

        // Clears anything still pending from an earlier session as soon as the object wakes.
        ClearLocalNotifications();
    }

    void OnApplicationPause(bool paused)
    {
    }

    void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Switch keys are per account: the SettingsPanel format string is filled with the mediator's
    /// account id.
    /// </summary>
    string GetBuilderNoteKey()
    {
        return string.Format(SettingsPanel.BUILDER_LN_PREF_KEY, (_mediator as LocalNotificationManagerMediator).GetAccountId());
    }
    string GetRecruiterNoteKey()
    {
        return string.Format(SettingsPanel.RECRUITER_LN_PREF_KEY, (_mediator as LocalNotificationManagerMediator).GetAccountId());
    }
    string GetResearcherNoteKey()
    {
        return string.Format(SettingsPanel.RESEARCHER_LN_PREF_KEY, (_mediator as LocalNotificationManagerMediator).GetAccountId());
    }

    public void CreateLocalNotifications()
    {
        // first, clear out any left over local notifications
        ClearLocalNotifications();

        long secondsOffset = 0;
        if (secondsOffset < 10) { secondsOffset = 10; }

        // Current queues read from the settlement service through the mediator.
        QueueData queueData = (_mediator as LocalNotificationManagerMediator).GetQueueData();
        // Only queues whose switch is on are counted. Builder 2 (on), recruiter 1 (off) and
        // research 3 (on) give 5.
        int notificationsToCreateCount = GetNotificationsToCreateCount(queueData);

        // no point in spawning notifications if we don't have any
        if (notificationsToCreateCount == 0) { return; }

        // The badge equals the number of notifications created below, because each queue goes
        // through the same switch check as in the count.
        CrossComs.SetBadgeCount(notificationsToCreateCount);

        if (queueData.BuilderQueue.Count > 0)
        {
            // Each item produces one notification, using its TaskId as the id and TimeRemaining as
            // the delay.
            if (AllowsNotifications(GetBuilderNoteKey()))
            {
                foreach (QueueItem item in queueData.BuilderQueue)
                {
                    // The item TaskId is the notification id and TimeRemaining (ms) is the delay
                    // until it fires.
                    CrossComs.CreateLocalNotification(Localization.instance.GetKey("NOTIFICATION_BUILDER_QUEUE_OPEN"), Localization.instance.GetKey("NOTIFICATION_BUILDER_TIMER_END"), "", item.TaskId.ToString(), item.TimeRemaining);
                }
            }
        }
        if (queueData.RecruiterQueue.Count > 0)
        {
            if (AllowsNotifications(GetRecruiterNoteKey()))
            {
                foreach (QueueItem item in queueData.RecruiterQueue)
                {
                    CrossComs.CreateLocalNotification(Localization.instance.GetKey("NOTIFICATION_RECRUITER_QUEUE_OPEN"), Localization.instance.GetKey("NOTIFICATION_RECRUITER_TIMER_END"), "", item.TaskId.ToString(), item.TimeRemaining);
                }
            }
        }
        if (queueData.ResearcherQueue.Count > 0)
        {
            if (AllowsNotifications(GetResearcherNoteKey()))
            {
                foreach (QueueItem item in queueData.ResearcherQueue)
                {
                    CrossComs.CreateLocalNotification(Localization.instance.GetKey("NOTIFICATION_RESEARCH_QUEUE_OPEN"), Localization.instance.GetKey("NOTIFICATION_RESEARCH_TIMER_END"), "", item.TaskId.ToString(), item.TimeRemaining);
                }
            }
        }
    }

    /// <summary>
    /// If the key is missing it is written as 1 and saved, so notifications are on by default. Any
    /// stored value other than 1 turns them off. Even counting items therefore creates missing
    /// keys.
    /// </summary>
    bool AllowsNotifications(string key)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetInt(key, 1);
            PlayerPrefs.Save();
        }
        return PlayerPrefs.GetInt(key) == 1;
    }

    /// <summary>
    /// Static, so it can be called without an instance; resets the badge to 0 and removes pending
    /// notifications.
    /// </summary>
    public static void ClearLocalNotifications()
    {
        CrossComs.SetBadgeCount(0);
        CrossComs.ClearLocalNotificationsPending();
    }

    /// <summary>
    /// Returns the queue's size if its switch is on and 0 otherwise; 4 items with the switch off
    /// gives 0.
    /// </summary>
    int CountItems(List<QueueItem> queue, string prefKey)
    {
        int itemCount = 0;
        if (AllowsNotifications(prefKey)) { itemCount = queue.Count; }
        return itemCount;
    }

    int GetNotificationsToCreateCount(QueueData queueData)
    {
        int totalItemCount = 0;

        totalItemCount += CountItems(queueData.BuilderQueue, GetBuilderNoteKey());
        totalItemCount += CountItems(queueData.RecruiterQueue, GetRecruiterNoteKey());
        totalItemCount += CountItems(queueData.ResearcherQueue, GetResearcherNoteKey());

        return totalItemCount;
    }
}
