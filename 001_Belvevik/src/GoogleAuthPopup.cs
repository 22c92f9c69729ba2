/*
 * Popup that handles the outcome of a Google sign-in, switching between a spinner, an
 * account-already-used prompt, a link-account prompt and an error message. ShowUI creates a fresh
 * GoogleAuthPopupMediator and asks for Processing mode. The button handlers hand the player's
 * choice to that mediator, then close the popup or return it to the spinner. InitUI must run
 * before Close, because Close reaches the settings panel through the state manager that InitUI
 * stores. Disabling the popup drops the mediator, so each showing works with a new one.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Kotr.View.Hud.Mediators;
using UnityEngine;

public class GoogleAuthPopup : MediatedUi, IUIManaged
{
    public enum DisplayMode
    {
        Processing,
        AccountAlreadyUsed,
        LinkAccount,
        ErrorOccured
    }

    [SerializeField] private UIImageButton _declineButton;
    [SerializeField] private UILabel _declineLabel;
    [SerializeField] private UIImageButton _acceptButton;
    [SerializeField] private UILabel _acceptLabel;
    [SerializeField] private UILabel _title;
    [SerializeField] private UILabel _bodyText;
    [SerializeField] private GameObject _spinnerHolder;
    [SerializeField] private GameObject _textHolder;
    [SerializeField] private UIImageButton _errorDismissButton;
    /// <summary>
    /// Defaults to Processing, the enum's first value, so SetDisplayMode(Processing) on a popup
    /// that has never changed mode returns without touching the layout.
    /// </summary>
    private DisplayMode _mode;
    private IUIStateManager _stateManager;

    protected override void Awoken()
    {
        base.Awoken();

        // Decline and error-dismiss handlers are attached once here; the accept button's handler
        // depends on the mode and is swapped in SetDisplayMode.
        UIEventListener.Get(_declineButton.gameObject).onClick += HandleCancelClick;
        UIEventListener.Get(_errorDismissButton.gameObject).onClick += HandleErrorDismissClick;
    }

    private void OnDisable()
    {
        RemoveMediator();
        // Once cleared, ShowUI has to create a new mediator before any handler that casts
        // _mediator can run.
        _mediator = null;
    }

    public void Close()
    {
        (_mediator as GoogleAuthPopupMediator).ResetDummyAccount();
        // Close expects a SettingsPanel on the state manager's stack, so the social buttons can be
        // refreshed after the sign-in state changed.
        GameObject settings = _stateManager.GetFromStack("SettingsPanel");
        SettingsPanel settingsCs = settings.GetComponent<SettingsPanel>();
        settingsCs.UpdateSocialButtonStates();
        _stateManager.HideUI(gameObject);
    }

    public void SetDisplayMode(DisplayMode mode)
    {
        // Calls that repeat the current mode do nothing.
        if (_mode != mode)
        {
            _mode = mode;
            switch (_mode)
            {
                // Processing only swaps the text block for the spinner and sets the title; the
                // button objects keep whatever active state the previous mode gave them.
                case DisplayMode.Processing:
                    _textHolder.SetActive(false);
                    _spinnerHolder.gameObject.SetActive(true);

                    _title.color = Color.white;
                    _title.text = L10NUtils.Localize("processing");

                    break;
                case DisplayMode.AccountAlreadyUsed:
                    _textHolder.SetActive(true);
                    _spinnerHolder.gameObject.SetActive(false);
                    _declineButton.gameObject.SetActive(true);
                    _acceptButton.gameObject.SetActive(true);
                    _errorDismissButton.gameObject.SetActive(false);

                    // Both accept handlers are removed before one is added, so the accept button
                    // carries only the handler for the current mode: loading the existing game
                    // here, linking accounts in LinkAccount mode.
                    UIEventListener.Get(_acceptButton.gameObject).onClick -= HandleLoginToExistingGameClick;
                    UIEventListener.Get(_acceptButton.gameObject).onClick += HandleLoginToExistingGameClick;
                    UIEventListener.Get(_acceptButton.gameObject).onClick -= HandleLinkAccountsClick;

                    _title.color = Color.white;
                    _title.text = L10NUtils.Localize("game_account_already_exists_title");
                    _bodyText.text = L10NUtils.Localize("game_account_already_exists_body");
                    _acceptLabel.text = L10NUtils.Localize("load_game");
                    _declineLabel.text = L10NUtils.Localize("alert_cancel_button");

                    break;
                case DisplayMode.LinkAccount:
                    _textHolder.SetActive(true);
                    _spinnerHolder.gameObject.SetActive(false);
                    _declineButton.gameObject.SetActive(true);
                    _acceptButton.gameObject.SetActive(true);
                    _errorDismissButton.gameObject.SetActive(false);

                    UIEventListener.Get(_acceptButton.gameObject).onClick -= HandleLoginToExistingGameClick;
                    UIEventListener.Get(_acceptButton.gameObject).onClick -= HandleLinkAccountsClick;
                    UIEventListener.Get(_acceptButton.gameObject).onClick += HandleLinkAccountsClick;

                    _title.color = Color.white;
                    _title.text = L10NUtils.Localize("link_account");
                    _bodyText.text = L10NUtils.Localize("link_account_are_you_sure");
                    _acceptLabel.text = L10NUtils.Localize("yes_button");
                    _declineLabel.text = L10NUtils.Localize("no_button");

                    break;
                // Hides accept and decline, shows only the dismiss button, and colours the title
                // with Utilities.KOTR_Red_Color instead of white.
                case DisplayMode.ErrorOccured:
                    _textHolder.SetActive(true);
                    _spinnerHolder.gameObject.SetActive(false);
                    _declineButton.gameObject.SetActive(false);
                    _acceptButton.gameObject.SetActive(false);
                    _errorDismissButton.gameObject.SetActive(true);

                    _title.color = Utilities.KOTR_Red_Color;
                    _title.text = L10NUtils.Localize("network_button_error_dialog_title");
                    _bodyText.text = L10NUtils.Localize("network_dialog_error");
                    
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Declining backs out of the sign-in: the mediator signs out of Google and resets the dummy
    /// account, then Close refreshes the settings panel and hides the popup.
    /// </summary>
    private void HandleCancelClick(GameObject go)
    {
        (_mediator as GoogleAuthPopupMediator).SignOutOfGoogle();
        (_mediator as GoogleAuthPopupMediator).ResetDummyAccount();
        Close();
    }

    private void HandleLoginToExistingGameClick(GameObject go)
    {
		// Maintenance is set and the account reset before the dynamicloading scene is requested;
		// the popup then shows the spinner.
		KotrContext.Instance.ServerSync.SetMaintenance();
        (_mediator as GoogleAuthPopupMediator).ResetAccount();
        ClientSingleton.Instance.TransitionManager.LoadScene("dynamicloading", false); 
        SetDisplayMode(DisplayMode.Processing);
    }

    private void HandleLinkAccountsClick(GameObject go)
    {
        (_mediator as GoogleAuthPopupMediator).TriggerLinkAccount();
        // The popup stays on the spinner until SetDisplayMode is called with another mode.
        SetDisplayMode(DisplayMode.Processing);
    }

    private void HandleErrorDismissClick(GameObject go)
    {
        (_mediator as GoogleAuthPopupMediator).ResetDummyAccount();
        Close();
    }

    #region IUIManaged
    public void InitUI(params object[] args)
    {
		// Only stores the state manager used by Close; args are not read.
		_stateManager = ClientSingleton.Instance.UIStateManager;
    }
    public void ShowUI(Belvevik.StateManager.API.OnAnimationCompleted callback)
    {
        _mediator = new GoogleAuthPopupMediator(this);
        UpdateInterval = 0.1f;
        SetDisplayMode(DisplayMode.Processing);
    }

    /// <summary>
    /// Hiding plays no animation and never calls callback.
    /// </summary>
    public void HideUI(Belvevik.StateManager.API.OnAnimationCompleted callback)
    {
    }
    #endregion
}
