/*
 * Runs one confirmation dialog for alliance actions: creating, leaving, joining, kicking, or
 * deciding on a pending member. InitUI must run first. It reads the dialog type, the dismissal
 * callback and an optional id from its arguments, wires the button handlers and sets the texts for
 * that type. ShowUI then turns on name validation for Create. Confirm checks eligibility and
 * forwards the request to the mediator built in Start, and the mediator's reply handling calls
 * AllianceResponse or Hide. Those report the outcome through the callback and close the dialog
 * through the UI state manager.
 */
using Belvevik.Kotr;
using Belvevik.Kotr.Api.Extensions;
using Belvevik.Kotr.Context.Events.Info;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using System;
using UnityEngine;

public class AllianceDialogMediatedUI : MediatedUi, IUIManaged
{
    /// <summary>
    /// InitUI unboxes its first argument as an int before casting to this enum, so callers may pass
    /// the enum or its integer; any other boxed type throws InvalidCastException.
    /// </summary>
    public enum AllianceDialogType
    {
        Create,
        Leave,
        Join,
        Kick,
        Decide,
    }

    /// <summary>
    /// Receives the dialog type and whether the outcome counts as confirmed; it is invoked from
    /// AllianceResponse and from the non-Decide path of CancelClick.
    /// </summary>
    public delegate void DialogDismissedCallBack(AllianceDialogType action, bool confirmed);

    #region Serialized ui G.O.s

    [SerializeField]
    private UILabel _title = null;

    [SerializeField]
    private UILabel _body = null;

    [SerializeField]
    private UIInput _input = null;

    [SerializeField]
    private UINetworkImageButton _confirmButton = null;

    [SerializeField]
    private UINetworkImageButton _cancelButton = null;

    [SerializeField]
    private UILabel _confirmButtonLabel = null;

    [SerializeField]
    private UILabel _cancelButtonLabel = null;

    /// <summary>
    /// Only the Create dialog makes this warning visible; every other type hides it.
    /// </summary>
    [SerializeField]
    private UILabel _allianceNameLengthWarning = null;

    #endregion

    /// <summary>
    /// Comes from InitUI's second argument and may be null, which both invocation sites check.
    /// </summary>
    private DialogDismissedCallBack _callback = null;
    private IUIStateManager _stateManager = null;

    /// <summary>
    /// Both ids are filled from the same third InitUI argument; Join reads _allianceId, while Kick
    /// and Decide read _userId.
    /// </summary>
    private string _allianceId = null;
    private string _userId = null;

    /// <summary>
    /// CheckInputText sets this to true once the typed name is longer than five characters.
    /// </summary>
    private bool _inputValid = false;
    /// <summary>
    /// This value is reported to the callback in AllianceResponse; ConfirmClick sets it to true and
    /// the Decide reject path sets it to false, so a reject reply reports false.
    /// </summary>
    private bool _confirmClicked = true;
    private AllianceDialogType _dialogType;

    #region IUIManaged

    void IUIManaged.InitUI(params object[] args)
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;

        _dialogType = (AllianceDialogType)(int)args[0];
        _callback = (DialogDismissedCallBack)args[1];

        UIEventListener onConfirmClick = _confirmButton.GetComponent<UIEventListener>();
        // Removing before adding keeps a single subscription when a reused dialog runs InitUI
        // again; without it each reuse would add another handler and fire the action repeatedly.
        onConfirmClick.onClick -= ConfirmClick;
        onConfirmClick.onClick += ConfirmClick;

        UIEventListener onCancelClick = _cancelButton.GetComponent<UIEventListener>();
        onCancelClick.onClick -= CancelClick;
        onCancelClick.onClick += CancelClick;

        // Caps typed input at the configured alliance name limit.
        _input.maxChars = KotrModel.StaticModel.Config.AllianceConfig.AllianceNameLimit;

        // The id argument is optional; without it both ids keep their previous values, which is
        // null on first use.
        if (args.Length > 2)
        {
            _userId = (string)args[2];
            _allianceId = (string)args[2];
        }

        // Clears any name left from a previous use and hides the input; only the Create case shows
        // it again.
        _input.text = string.Empty;
        _input.gameObject.SetActive(false);
        _input.clearOnSelect = true;

        // Set before the switch because only Decide overrides the cancel label.
        _cancelButtonLabel.text = L10NUtils.Localize("alert_cancel_button");

        // Puts both buttons back into a clickable state in case this dialog is reused after a
        // pending request.
        ResetButtons();

        switch (_dialogType)
        {
            case AllianceDialogType.Create:
                _input.gameObject.SetActive(true);
                _input.defaultText = L10NUtils.Localize("alliances_enter_name");
                _title.text = L10NUtils.Localize("alliances_create");
                _body.text = string.Empty;
                _confirmButtonLabel.text = L10NUtils.Localize("alliances_create");
                _allianceNameLengthWarning.gameObject.SetActive(true);
                break;
            case AllianceDialogType.Leave:
                _title.text = L10NUtils.Localize("alliances_leave");
                _body.text = L10NUtils.Localize("alliances_leave_confirm");
                _confirmButtonLabel.text = L10NUtils.Localize("alliances_leave");
                _allianceNameLengthWarning.gameObject.SetActive(false);
                break;
            case AllianceDialogType.Decide:
                _title.text = L10NUtils.Localize("alliances_pending_member");
                _body.text = L10NUtils.Localize("alliances_decide");
                _confirmButtonLabel.text = L10NUtils.Localize("alliances_accept_member");
                _cancelButtonLabel.text = L10NUtils.Localize("alliances_reject_member");
                _allianceNameLengthWarning.gameObject.SetActive(false);
                break;
            case AllianceDialogType.Kick:
                _title.text = L10NUtils.Localize("kick_member");
                _body.text = L10NUtils.Localize("kick_member_confirm");
                _confirmButtonLabel.text = L10NUtils.Localize("kick_button");
                _allianceNameLengthWarning.gameObject.SetActive(false);
                break;
            case AllianceDialogType.Join:
                _title.text = L10NUtils.Localize("alliances_join");
                _body.text = L10NUtils.Localize("alliances_join_confirm");
                _confirmButtonLabel.text = L10NUtils.Localize("alliances_join");
                _allianceNameLengthWarning.gameObject.SetActive(false);
                break;
        }
    }

    void IUIManaged.ShowUI(OnAnimationCompleted callback)
    {
        // Unsubscribing first stops repeated ShowUI calls from stacking handlers and stops
        // validation for non-Create types.
        _input.label.TextChangedDelegate -= CheckInputText;

        if (_dialogType == AllianceDialogType.Create)
        {
            _input.label.TextChangedDelegate += CheckInputText;

            // Validating once right away leaves confirm disabled for the empty name, since 0 is
            // not greater than 5.
            _inputValid = false;
            CheckInputText();
        }
        else
        {
            // Dialogs without a name field need no validation, so confirm is enabled directly.
            _confirmButton.SetState(UINetworkImageButton.State.kNormal);
        }
    }

    void IUIManaged.HideUI(OnAnimationCompleted callback)
    {

    }

    #endregion

    private void Start()
    {
        // The mediator exists only after Unity calls Start; ConfirmClick and CancelClick cast it
        // to reach the alliance requests.
        _mediator = new AllianceDialogMediator(this);
        _mediator.RegisterEvents();
    }

    /// <summary>
    /// Passed to the ineligibility alert so the buttons become usable again when the alert is
    /// dismissed.
    /// </summary>
    private void ConfirmDismissedCallBack(Alert.Action action)
    {
        ResetButtons();
    }

    private void ResetButtons()
    {
        // Ends any network-activity display on both buttons, then forces both to the normal state.
        _confirmButton.OnNetworkActivityComplete();
        _cancelButton.OnNetworkActivityComplete();

        _cancelButton.ForceState(UINetworkImageButton.State.kNormal);
        _confirmButton.ForceState(UINetworkImageButton.State.kNormal);
    }

    private void ConfirmClick(GameObject go)
    {
        // The eligibility check runs before the switch, so it gates every dialog type; on failure
        // the alert shows the configured minimum alliance level and no request is sent.
        if (!AllianceInfoService.CanJoinAlliance<AllianceInfo>())
        {
            Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("alliances_title"), string.Format(L10NUtils.Localize("alliances_error"), KotrModel.StaticModel.Config.AllianceConfig.AllianceLevelMin), ConfirmDismissedCallBack);
            return;
        }

        _confirmClicked = true;

        // Cancel stays disabled while the request is pending until ResetButtons or Hide restores
        // it.
        _cancelButton.ForceState(UINetworkImageButton.State.kDisabled);

        switch (_dialogType)
        {
            case AllianceDialogType.Create:
                // A profane name gets an alert and a button reset so the user can edit and retry;
                // otherwise the mediator sends the create request with the typed text.
                if (!ClientSingleton.Instance.SwearFilter.ContaintsProfanity(_input.text))
                {
                    (_mediator as AllianceDialogMediator).CreateAlliance(_input.text);
                }
                else
                {
                    Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("alliances_title"), L10NUtils.Localize("alliances_profanity_error"));
                    ResetButtons();
                }
                break;
            case AllianceDialogType.Leave:
                (_mediator as AllianceDialogMediator).LeaveAlliance();
                break;
            case AllianceDialogType.Join:
                (_mediator as AllianceDialogMediator).JoinAlliance(_allianceId);
                break;
            case AllianceDialogType.Kick:
                (_mediator as AllianceDialogMediator).KickAlliance(_userId);
                break;
            case AllianceDialogType.Decide:
                (_mediator as AllianceDialogMediator).DecideAlliance(_userId, true);
                break;
        }
    }

    /// <summary>
    /// The mediator calls this after a successful reply; it reports the type and _confirmClicked,
    /// then closes.
    /// </summary>
    public void AllianceResponse()
    {
        if (_callback != null)
        {
            _callback.Invoke(_dialogType, _confirmClicked);
        }
        Hide();
    }

    /// <summary>
    /// Restores both buttons before handing the object back to the state manager, so the next use
    /// starts clean.
    /// </summary>
    public void Hide()
    {
        _cancelButton.ForceState(UINetworkImageButton.State.kNormal);
        _confirmButton.ForceState(UINetworkImageButton.State.kNormal);

        _confirmButton.OnNetworkActivityComplete();
        _cancelButton.OnNetworkActivityComplete();

        _stateManager.HideUI(gameObject);
    }

    /// <summary>
    /// For Decide, cancel means reject: it sends a request and waits for the reply instead of
    /// closing. Other types close at once and report false without any request.
    /// </summary>
    private void CancelClick(GameObject go)
    {
        // Confirm is disabled so it can't be pressed while cancel is being handled.
        _confirmButton.ForceState(UINetworkImageButton.State.kDisabled);

        if (_dialogType == AllianceDialogType.Decide)
        {
            _confirmClicked = false;
            (_mediator as AllianceDialogMediator).DecideAlliance(_userId, false);
        }
        else
        {
            Hide();

            if (_callback != null)
            {
                _callback.Invoke(_dialogType, false);
            }
        }
    }

    /// <summary>
    /// A six-character name such as "Knight" enables confirm, while a five-character one such as
    /// "Kings" disables it.
    /// </summary>
    private void CheckInputText()
    {
        _inputValid = _input.text.Length > 5;
        _confirmButton.SetState(_inputValid ? UINetworkImageButton.State.kNormal : UINetworkImageButton.State.kDisabled);
    }
}
