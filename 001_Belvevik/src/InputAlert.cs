/*
 * Modal prompt with a title, body text, one text field and confirm and cancel buttons. A caller
 * sets it up through InitUI with body, title, placeholder text and a dismiss callback, plus an
 * optional character limit and an optional flag that blocks spaces. Either button reports its
 * action and the current input text to the callback, then asks the UI state manager to hide the
 * alert. ShowUI and HideUI do nothing, so the alert plays no show or hide animation of its own.
 */
using System;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class InputAlert : MonoBehaviour, IUIManaged {
    public enum Action {
        confirmed,
        canceled
    };

    /// <summary>
    /// Receives which button closed the alert and the typed text, which is passed on cancel as
    /// well.
    /// </summary>
    public delegate void InputAlertDismissedCallBack( Action action, string input);

    [SerializeField] UILabel _title;
    [SerializeField] UILabel _body;
    [SerializeField] GameObject _confirmButton;
    [SerializeField] GameObject _cancelButton;
    [SerializeField] UILabel _confirmButtonLabel;
    [SerializeField] UIInput _input;
    [SerializeField] UILabel _cancelButtonLabel;

    private InputAlertDismissedCallBack _callback;
    public InputAlertDismissedCallBack Callback { get { return _callback; } set { _callback = value; } }

    // Whether the input has been validated
    private bool _inputValid = false;

	private IUIStateManager _stateManager;

    public string TitleText { get { return _title.text; } set { _title.text = value; } }
    public string BodyText { get { return _body.text; } set { _body.text = value; } }

    void Awake() 
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
    }

    void Start() {
        // Removing before adding leaves a single subscription if these handlers were already
        // attached to the same listener.
        _confirmButton.GetComponent<UIEventListener>().onClick -= this.OnConfirm;
        _confirmButton.GetComponent<UIEventListener>().onClick += this.OnConfirm;

        _cancelButton.GetComponent<UIEventListener>().onClick -= this.OnCancel;
        _cancelButton.GetComponent<UIEventListener>().onClick += this.OnCancel;
    }

	public void InitUI(params object[] args)
	{
		// Expected args: 0 body, 1 title, 2 placeholder text, 3 InputAlertDismissedCallBack,
		// optional 4 int max length, optional 5 bool that blocks spaces. With fewer than four the
		// alert is left unchanged.
		if (args.Length < 4)
		{
			Logger.LogUi(LogLevel.ERROR, string.Format("Alert::InitUI(): Not enough args ({0})", args.Length));
			return;
		}

        _inputValid = false;

        // set up the buttons
        _confirmButton.SetActive(true);
        _cancelButton.SetActive(true);
        if (_confirmButtonLabel != null) {
            _confirmButtonLabel.text = L10NUtils.Localize("confirm_button");
        }
        if (_cancelButtonLabel != null) {
            _cancelButtonLabel.text = L10NUtils.Localize("cancel_button");
        }

        // Without args[4] the limit is 1000 characters; args[4] has to be a boxed int for the cast
        // to succeed.
        _input.maxChars = args.Length > 4 ? (int) args[4] : 1000;
        _input.text = string.Empty;
        _input.clearOnSelect = true;
        _input.defaultText = (string) args[2];

        // The space filter is only assigned here and not reset, so an alert set up again without
        // the flag keeps a filter set earlier.
        if (args.Length > 5 && (bool) args[5])
        {
            _input.validator = delegate(string currentText, char nextChar) {
					// Returning '\0' rejects the typed character, so spaces are dropped and every
					// other character passes through.
					return nextChar == ' ' ? '\0' : nextChar;
                };
        }

		BodyText = (string) args[0];
		TitleText = (string) args[1];
        Callback = (InputAlertDismissedCallBack) args[3];
	} 

    public void HideUI(OnAnimationCompleted animCallback)
    {
    }

    public void ShowUI(OnAnimationCompleted animCallback)
    {
    }

	private void DismissMe()
	{
		_stateManager.HideUI(gameObject);
    }

    private void OnConfirm(GameObject button)
    {
        // The callback runs before the hide request, while the alert is still shown.
        if (_callback != null) _callback(Action.confirmed, _input.text);
        DismissMe();
    }

    private void OnCancel(GameObject button)
    {
        if (_callback != null) _callback(Action.canceled, _input.text);
        DismissMe();
    }
}
