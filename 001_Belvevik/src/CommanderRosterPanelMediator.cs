/*
 * Keeps the commander roster panel current. The constructor registers events. Sync responses, and
 * unlock, activate and deactivate responses without error, rebuild the panel's contents and then
 * tell the UI that network activity is complete; an error skips both steps. UpdateContents sorts
 * every commander, counts roster slots and passes them to the panel with current resources. The
 * public methods send roster changes to the commander service.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;

public class CommanderRosterPanelMediator : BaseMediator
{
    private CommanderRosterPanel _ui;

    public CommanderRosterPanelMediator(CommanderRosterPanel ui)
    {
        _ui = ui;

        RegisterEvents();
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();

        AddContextHandler("activate_cmd_r", HandleActivateCommanderResponse);
        AddContextHandler("deactivate_cmd_r", HandleDeactivateCommanderResponse);
        AddContextHandler("unl_cmd_r", HandleUnlockCommanderResponse);
        AddContextHandler("SYNC_RESPONSE", RefreshResponse);
    }

    private void RefreshResponse(Event evt)
    {
        UpdateContents();
        _ui.NotifyNetworkActivityComplete();
    }

    private void HandleUnlockCommanderResponse(Event evt)
    {
        UnlockCommanderResponseEvent rsp = (UnlockCommanderResponseEvent)evt;
        
        if (rsp.Error)
            return;

        UpdateContents();
        _ui.NotifyNetworkActivityComplete();
    }

    private void HandleActivateCommanderResponse(Event evt)
    {
        ActivateCommanderResponseEvent rsp = (ActivateCommanderResponseEvent)evt;
        
        if (rsp.Error)
            return;

        UpdateContents();
        _ui.NotifyNetworkActivityComplete();
    }

    private void HandleDeactivateCommanderResponse(Event evt)
    {
        DeactivateCommanderResponseEvent rsp = (DeactivateCommanderResponseEvent)evt;
        
        if (rsp.Error)
            return;

        UpdateContents();
        _ui.NotifyNetworkActivityComplete();
    }

    public void UpdateContents()
    {
        var commanders = CommanderService.GetAllCommanders(Belvevik.Shared.Utility.Utilities.GetCurrentPlatformMask());
        var roster = CommanderService.GetCommanderRoster();
        // Sort order: rostered commanders first, in roster position; then unlocked commanders by
        // id; then locked commanders by Spec.Cost and then by id. For example, rostered commanders
        // at roster indexes 2 and 0 compare as 2-0=2, so the one at index 0 comes first.
        commanders.Sort(delegate(CommanderData a, CommanderData b)
        {
            if (a.IsRostered && !b.IsRostered)
                return -1;
            if (a.IsRostered && b.IsRostered)
            {
                return roster.FindIndex(delegate(CommanderRosterSlot obj)
                {
                    return obj.CommanderId == a.Id;
                }) - roster.FindIndex(delegate(CommanderRosterSlot obj)
                {
                    return obj.CommanderId == b.Id;
                });
            }
            if (!a.IsRostered && b.IsRostered)
                return 1;
            if (!a.IsLocked && b.IsLocked)
                return -1;
            if (!a.IsLocked && !b.IsLocked)
                return a.Id - b.Id;
            if (a.IsLocked && !b.IsLocked)
                return 1;
            if (a.Spec.Cost != b.Spec.Cost)
                return a.Spec.Cost.CompareTo(b.Spec.Cost);
            return a.Id - b.Id;
        });

        // numEmpty is the roster count minus the number of occupied slots before the first empty
        // one. For example, [full, full, empty, full] gives 4-2=2, so a full slot after the first
        // gap still counts.
        var numEmpty = roster.Count;
        for (var i = 0; i < roster.Count; i ++)
        {
            if (roster[i].IsEmpty)
                break;
            --numEmpty;
        }

        // Counts slots that are both occupied and not locked, wherever they sit in the roster.
        var numUnlocked = 0;
        for (var i = 0; i < roster.Count; i ++)
        {
            if (!roster[i].IsEmpty && !roster[i].IsLocked)
                ++numUnlocked;
        }

        _ui.UpdateCommanderPanels(commanders, numEmpty, numUnlocked,
                                    SettlementService.GetCurrentResources());
    }

    public void AddCommanderToRoster(int commanderId)
    {
        CommanderService.ActivateCommander(commanderId, 0);
    }

    public void RemoveCommanderFromRoster(int commanderId)
    {
        CommanderService.DeactivateCommander(commanderId);
    }

    public void EnlistCommander(int commanderId)
    {
        CommanderService.UnlockCommander(commanderId);
    }
}
