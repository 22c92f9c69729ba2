/*
 * Checks for the Escape key every frame: with no overlays open it raises the close-app event, and
 * otherwise it pops the topmost screen's history state.
 */
using UnityEngine;

namespace Belvevik.StateManager.Client
{
    public class HistoryStateInputHandler : MonoBehaviour
    {
        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (UIStateManagerContext.Instance.UIStateManager().GetUIOverlayCount() == 0)
                {
                    Events.UIStateManagerEvents.TriggerOnScreenHistoryCloseApp();
                }
                else
                {
                    UIStateManagerContext.Instance.UIStateManager().PopTopmostScreenState();
                }
            }
        }
    }
}
