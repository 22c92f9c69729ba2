/*
 * Raises or lowers the commander bar as a UI state action. The injected component is cast to
 * HudCommandersBar, GetStateId reports one of two ids by On, and Execute sets the bar's local y to
 * 10 when on or -5000 when off, keeping x and z.
 */
namespace Belvevik.View.Shared.UI {
    using UnityEngine;
    using Belvevik.StateManager.Client.Actions;
    public class CommanderBarUIAction : UIAction {

        private HudCommandersBar _row;
        private float _y;

        // Injection Constructor
        public CommanderBarUIAction(Component row, bool state) {
            _row = (HudCommandersBar)row;
            _y = 10.0f;
            On = state;
        }

        override public int GetStateId() {
            if (On == true) {
                return 1048576;
            }
            return 2097152;
        }

        override public void Execute() {
            if (_row != null) {
                // The bar's GameObject stays active in both states; only its position changes.
                if (On == true) {
                    _row.transform.localPosition = new Vector3(_row.transform.localPosition.x, _y, _row.transform.localPosition.z);
                }
                else {
                    _row.transform.localPosition = new Vector3(_row.transform.localPosition.x, -5000.0f, _row.transform.localPosition.z);
                }
            }
        }
    }
}
