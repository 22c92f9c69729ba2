/*
 * Links LocalNotificationManager to context events and settlement data. The constructor stores the
 * UI and registers handlers, and each listed event, SYNC_RESPONSE and six short event names,
 * rebuilds all notifications through CreateLocalNotifications. GetQueueData and GetAccountId read
 * from the SettlementService member.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model;

public class LocalNotificationManagerMediator : BaseMediator
{
    private LocalNotificationManager _ui;

    public LocalNotificationManagerMediator(LocalNotificationManager ui)
    {
        this._ui = ui;
        RegisterEvents();
    }

    // HANDLERS - BEGIN
    public void ReadyAndroidLocalNotifications(Event evt)
    {
        _ui.CreateLocalNotifications();
    }
    // HANDLERS - END

    override public void RegisterEvents()
    {
        // Base registrations run first; the handlers below are added after them.
        base.RegisterEvents();

        // Every event is routed to the same handler, and each one clears and recreates the full
        // set of notifications.
        AddContextHandler("SYNC_RESPONSE", ReadyAndroidLocalNotifications);

        AddContextHandler("s_upg", ReadyAndroidLocalNotifications);
        AddContextHandler("c_upg", ReadyAndroidLocalNotifications);

        AddContextHandler("s_w_rec", ReadyAndroidLocalNotifications);
        AddContextHandler("c_wor", ReadyAndroidLocalNotifications);

        AddContextHandler("s_t_rec", ReadyAndroidLocalNotifications);
        AddContextHandler("c_tro", ReadyAndroidLocalNotifications);
    }
    /// <summary>
    /// Reports the context model's ModelAvailable flag.
    /// </summary>
    public bool HasModel()
    {
        return KotrContext.Instance.Model.ModelAvailable;
    }
    public QueueData GetQueueData()
    {
        return this.SettlementService.GetQueueData();
    }
    public string GetAccountId()
    {
        return this.SettlementService.GetUserId();
    }
}
