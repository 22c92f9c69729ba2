/*
 * Wraps a background image controller as a UI action that switches it to one stored background
 * state. The constructor casts the supplied component and marks the action On only for the FADED
 * and PAPER states. GetStateId reports one of two fixed IDs based on that flag, and Execute
 * applies the stored state.
 */
using Belvevik.StateManager.Client.Actions;
using Belvevik.StateManager.Client;

namespace Belvevik.View.Shared.UI
{
    public class BackgroundUIAction : UIAction
    {
        private UIBackgroundImageController _bgController;
        private UIBackgroundImageController.BackgroundState _state;

        public BackgroundUIAction(UnityEngine.Component bgController, UIBackgroundImageController.BackgroundState state)
        {
            // A direct cast, so a component of another type throws InvalidCastException here,
            // while null passes through and is caught by the null check in Execute.
            _bgController = (UIBackgroundImageController)bgController;
            _state = state;
            if (state == UIBackgroundImageController.BackgroundState.FADED 
                || state == UIBackgroundImageController.BackgroundState.PAPER)
            {
                On = true;
            }
            else
            {
                On = false;
            }
        }

        public override int GetStateId()
        {
            // The ID depends only on On, so every faded or paper action shares one ID and every
            // other state shares the other.
            return On ? 393216 : 524288;
        }

        public override void Execute()
        {
            if (_bgController != null)
            {
                // The exact stored state is applied, not just On, so FADED and PAPER still give
                // different results.
                _bgController.SetState(_state);
            }
        }
    }
}
