/*
 * Wraps a pan-and-zoom camera controller as a UI action that turns panning and zooming on or off
 * together, following its On flag.
 */
using Belvevik.StateManager.Client.Actions;
using Belvevik.StateManager.Client;

namespace Belvevik.View.Shared.UI
{
    public class UnlockCameraUIAction : UIAction
    {
        private PanZoom _cameraController;

        public UnlockCameraUIAction(UnityEngine.Component cameraController, bool on)
        {
            // A direct cast: a wrong component type throws, and null is kept and skipped in
            // Execute.
            _cameraController = (PanZoom) cameraController;
            On = on;
        }

        public override int GetStateId()
        {
            return On ? 4 : 8;
        }

        public override void Execute()
        {
            if (_cameraController != null)
            {
                // Both flags always take the same value, so this action cannot enable panning
                // without zooming, or the reverse.
                _cameraController.AllowPanning = On;
                _cameraController.AllowZooming = On;
            }
        }
    }
}
