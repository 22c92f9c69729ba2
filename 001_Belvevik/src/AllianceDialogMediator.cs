/*
 * Forwards the alliance dialog's actions to AllianceInfoService and closes the dialog when the
 * "ALLIANCE_MODIFY_RESPONSE" context event arrives. The dialog builds it with itself and calls
 * RegisterEvents. The request methods return nothing, so outcomes arrive only through
 * HandleAllianceResponse. Success goes through the UI's AllianceResponse so its callback fires,
 * while an error only hides the dialog.
 */
using Belvevik.Kotr.Api.Extensions;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Events.Info;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.RoboPuppy;

public class AllianceDialogMediator : ErrorHandlingMediator
{
    protected AllianceDialogMediatedUI _ui;

    public AllianceDialogMediator(AllianceDialogMediatedUI ui)
    {
        _ui = ui;
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();
        AddContextHandler("ALLIANCE_MODIFY_RESPONSE", HandleAllianceResponse);
    }

    /// <summary>
    /// The event is cast directly, so this handler assumes the event registered above is an
    /// AllianceModifyResponse; any other type throws InvalidCastException.
    /// </summary>
    protected virtual void HandleAllianceResponse(Event evt)
    {
        AllianceModifyResponse response = (AllianceModifyResponse)evt;

        if (!response.Error)
        {
            _ui.AllianceResponse();
            _ui.Hide();
        }
        else
        {
            _ui.Hide();
        }
    }

    public void CreateAlliance(string allianceName)
    {
        AllianceInfoService.CreateAlliance<AllianceInfo>(allianceName);
    }

    public void LeaveAlliance()
    {
        AllianceInfoService.LeaveAlliance<AllianceInfo>();
    }

    public void JoinAlliance(string allianceId)
    {
        AllianceInfoService.JoinAlliance<AllianceInfo>(allianceId);
    }

    public void KickAlliance(string user)
    {
        AllianceInfoService.KickFromAlliance<AllianceInfo>(user);
    }

    /// <summary>
    /// The same user id goes to an acceptance when accept is true and to a rejection when it is
    /// false.
    /// </summary>
    public void DecideAlliance(string userId, bool accept)
    {
        if (accept)
        {
            AllianceInfoService.AcceptAllianceMember<AllianceInfo>(userId);
        }
        else
        {
            AllianceInfoService.RejectAllianceMember<AllianceInfo>(userId);
        }
    }
}
