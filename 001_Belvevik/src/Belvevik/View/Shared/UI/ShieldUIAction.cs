/*
 * Shows or hides the shield of a ShieldedPanel as a UI state action, with one state id for each
 * value of On.
 */
namespace Belvevik.View.Shared.UI {
    using UnityEngine;
    using Belvevik.StateManager.Client.Actions;
    public class ShieldUIAction : UIAction {

        private ShieldedPanel _shieldedPanel;

        // Injection Constructor
        public ShieldUIAction(Component shieldedPanel, bool state) {
            _shieldedPanel = (ShieldedPanel)shieldedPanel;
            On = state;
        }

        override public int GetStateId() {
            if (On == true) {
                return 16777216;
            }
            return 33554432;
        }

        override public void Execute() {
            if (_shieldedPanel != null) {
                // HideShield is the inverse of On, so on shows the shield and off hides it.
                _shieldedPanel.HideShield = !On;
            }
        }
    }
}
