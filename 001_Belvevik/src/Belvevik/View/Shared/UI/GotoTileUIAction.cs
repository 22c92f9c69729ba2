/*
 * Shows or hides the go-to-tile panel as a UI state action: one of two state ids by On, and the
 * panel's active flag set to match.
 */
namespace Belvevik.View.Shared.UI {
    using UnityEngine;
    using Belvevik.StateManager.Client.Actions;
    public class GotoTileUIAction : UIAction {

        private GoToTilePanel _panel;

        // Injection Constructor
        public GotoTileUIAction(Component row, bool state) {
            _panel = (GoToTilePanel)row;
            On = state;
        }

        override public int GetStateId() {
            if (On == true) {
                return 4194304;
            }
            return 8388608;
        }

        override public void Execute() {
            if (_panel != null) {
                _panel.gameObject.SetActive(On);
            }
        }
    }
}
