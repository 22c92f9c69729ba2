/*
 * Wraps a settlement manager as a UI action whose On flag chooses between the manager's
 * full-screen-open and full-screen-close handlers when Execute runs.
 */
using Belvevik.StateManager.Client.Actions;
using Belvevik.StateManager.Client;

namespace Belvevik.View.Shared.UI
{
    public class HideDistrictUIAction : UIAction
    {
        private SettlementManager _manager;

        public HideDistrictUIAction(UnityEngine.Component manager, bool on)
        {
            // A direct cast: a wrong component type throws here, and null is kept and skipped in
            // Execute.
            _manager = (SettlementManager)manager;
            On = on;
        }

        public override int GetStateId()
        {
            return On ? 256 : 512;
        }

        public override void Execute()
        {
            if (_manager != null)
            {
                // On true means a full-screen view is opening, which calls the open handler; false
                // calls the close handler.
                if (On) 
                    _manager.HandleFullScreenOpen();
                else
                    _manager.HandleFullScreenClose();
            }
        }
    }
}
