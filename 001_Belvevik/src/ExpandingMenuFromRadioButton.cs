/*
 * Opens and closes a popout menu from the RadioButton on the same object. Checking the button
 * activates the holder and plays the appear tweens forward. Unchecking plays them backward and
 * deactivates the holder only when they finish. The menu also closes, and the button unchecks,
 * when the camera controller reports a background click or the UI state manager shows a panel.
 * Each handler is removed before it is added so it is subscribed at most once, and OnDestroy
 * unhooks both external events.
 */
using Belvevik.Kotr.Services;
using UnityEngine;
using Belvevik.StateManager.API;

[RequireComponent(typeof(RadioButton))]
public class ExpandingMenuFromRadioButton : MonoBehaviour {
    [SerializeField] private GameObject _holder;
    [SerializeField] private TweenGroup _appearGroup;
    [SerializeField]
    private UIEventListener _eventListener;

    private RadioButton _button;
    private IUIStateManager _stateManager;
    private PanZoom _panZoom;

	private void Awake() {
        _stateManager = ClientSingleton.Instance.UIStateManager;
        _button = this.gameObject.GetComponent<RadioButton>();

        // close the menu if button pressed
        _button.onStateChange -= this.HandleClick;
        _button.onStateChange += this.HandleClick;

    }

    void Start() {
        Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIShownDelegate -= OnPanelShown;
        Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIShownDelegate += OnPanelShown;

        // The camera controller is optional here; without it, background clicks do not close the
        // menu.
        Component panZoom = _stateManager.SceneComponents["CameraController"];
        if (panZoom != null) {
            _panZoom = (PanZoom)panZoom;
            _panZoom.RegisterOnClickBackgroundHandler(HidePopoutMenu);
        }
    }

    private void OnDestroy() {
        Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIShownDelegate -= OnPanelShown;
        if (_panZoom != null) {
            _panZoom.UnregisterOnClickBackgroundHandler(HidePopoutMenu);
        }
    }

    private void HandleClick( bool status, RadioButton rb ) {
        if (status) {
            // Opening cancels a pending close callback, so a close tween interrupted by reopening
            // cannot deactivate the holder afterwards.
            _appearGroup.onFinished -= this.HandleCloseFinished;
            _holder.SetActive(true);
        } else {
            _appearGroup.onFinished -= this.HandleCloseFinished;
            _appearGroup.onFinished += this.HandleCloseFinished;
        }

        _appearGroup.Play( status );
    }

    private void HandleCloseFinished( MonoBehaviour tg ) {
        _holder.SetActive(false);
        // One-shot: the handler removes itself so a later opening tween's finish does not hide the
        // menu.
        _appearGroup.onFinished -= this.HandleCloseFinished;
    }

    private void HidePopoutMenu() {
        // Runs on every background click or shown panel, even when the menu is already closed,
        // replaying the reverse tween each time.
        HandleClick(false, _button);
        _button.isChecked = false;
    }

    private void OnPanelShown(string resourceId) {
        HidePopoutMenu();
    }

}
