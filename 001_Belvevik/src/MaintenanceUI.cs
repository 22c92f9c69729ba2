/*
 * On start, puts any existing server sync into maintenance, then creates the mediator, whose
 * constructor registers its event handlers.
 */
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Kotr.View.LoginSequence.Mediators;
using Belvevik.Kotr.Context;

public class MaintenanceUI : MediatedUi
{
    void Start()
    {
        if(KotrContext.Instance.ServerSync != null)
        {
            KotrContext.Instance.ServerSync.SetMaintenance();
        }
        _mediator = new MaintenanceModeMediator();
    }
}
