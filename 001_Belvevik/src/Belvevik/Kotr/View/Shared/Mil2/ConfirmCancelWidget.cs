/*
 * Wraps a title label and a confirm and cancel button pair so callers can set the title, attach
 * click handlers through each button's UIEventListener, enable either button on its own, and tell
 * the confirm button when its network request has finished.
 */
using UnityEngine;

namespace Belvevik.Kotr.View.Shared.Mil2
{
    public class ConfirmCancelWidget : MonoBehaviour
    {
        [SerializeField] private UILabel _title;
        [SerializeField] private UINetworkImageButton _confirmButton;
        [SerializeField] private UIImageButton _cancelButton;

        public void SetTitle(string text)
        {
            _title.text = text;
        }

        public UIEventListener GetConfirmEventListener()
        {
            return _confirmButton.GetComponent<UIEventListener>();
        }

        public UIEventListener GetCancelEventListener()
        {
            return _cancelButton.GetComponent<UIEventListener>();
        }

        /// <summary>
        /// The cancel flag comes first, and each flag only sets the enabled state of that button's
        /// component.
        /// </summary>
        public void SetActiveState(bool cancelActive, bool confirmActive)
        {
            _cancelButton.enabled = cancelActive;
            _confirmButton.enabled = confirmActive;
        }

        public void NotifyNetworkActivityComplete()
        {
            _confirmButton.OnNetworkActivityComplete();
        }
    }
}
