/*
 * Drives a registration form that checks email format, username, terms acceptance and password
 * strength, and raises OnRegisterClicked only when all four pass. Input handlers are attached in
 * OnEnable and detached in OnDisable, so they exist only while the object is active. Selecting the
 * email or username field clears that field's error state and hides the error panel. Terms and Reg
 * slide the terms and registration panels past each other with position tweens. Error puts a
 * message in the error panel, and ShowSpinner toggles the spinner group.
 */
using System;
using UnityEngine;

public class RegistrationNGUI : MonoBehaviour
{
	private enum ErrorStringKeys
	{
		PasswordLengthShort,
		PasswordInvalid,
		EmailInvalid,
		UsernameBlank,
		TermsNotAccepted
	}

	public delegate void RegisterClickedDelegate(GameObject go);

	public GameObject _spinnerGroup;

	public GameObject _progressbarGO;

	public UIInput _username;

	public UIInput _email;

	public UIInput _password;

	public UIInput _confirmedPassword;

	public UILabel _terms;

	public UIImageButton _submitButton;

	public AttentionAreaSlideOut _errorPanel;

	public UILabel _errorLabel;

	public PasswordStrength _strengthChecker;

	private RegistrationNGUI.RegisterClickedDelegate OnRegisterClickedDelegate;

	private RegistrationNGUI.RegisterClickedDelegate OnGotoLoginClickedDelegate;

	public GameObject _termsPanel;

	public GameObject _regPanel;

	/// <summary>
	/// Positions used by the panel tweens: showing the terms moves the registration panel from x 0
	/// to -480 while the terms panel moves from x 1080 to 200, both at y 22.
	/// </summary>
	public Vector3 _regOnScreen = new Vector3(0f, 22f, 0f);

	public Vector3 _regOffScreen = new Vector3(-480f, 22f, 0f);

	public Vector3 _termsOnScreen = new Vector3(200f, 22f, 0f);

	public Vector3 _termsOffScreen = new Vector3(1080f, 22f, 0f);

	private EmailValidator _emailValidator = new EmailValidator();

	public event RegistrationNGUI.RegisterClickedDelegate OnRegisterClicked
	{
		add
		{
			// Removing before combining means adding the same handler twice still leaves one copy,
			// so each handler runs once per click.
			this.OnRegisterClickedDelegate = (RegistrationNGUI.RegisterClickedDelegate)Delegate.Remove(this.OnRegisterClickedDelegate, value);
			this.OnRegisterClickedDelegate = (RegistrationNGUI.RegisterClickedDelegate)Delegate.Combine(this.OnRegisterClickedDelegate, value);
		}
		remove
		{
			this.OnRegisterClickedDelegate = (RegistrationNGUI.RegisterClickedDelegate)Delegate.Remove(this.OnRegisterClickedDelegate, value);
		}
	}

	public event RegistrationNGUI.RegisterClickedDelegate OnGotoLoginClicked
	{
		add
		{
			this.OnGotoLoginClickedDelegate = (RegistrationNGUI.RegisterClickedDelegate)Delegate.Remove(this.OnGotoLoginClickedDelegate, value);
			this.OnGotoLoginClickedDelegate = (RegistrationNGUI.RegisterClickedDelegate)Delegate.Combine(this.OnGotoLoginClickedDelegate, value);
		}
		remove
		{
			this.OnGotoLoginClickedDelegate = (RegistrationNGUI.RegisterClickedDelegate)Delegate.Remove(this.OnGotoLoginClickedDelegate, value);
		}
	}

	/// <summary>
	/// Reads the label's displayed text, while the checks below read the input's text property.
	/// </summary>
	public string Username
	{
		get
		{
			return this._username.label.text;
		}
	}

	public string Email
	{
		get
		{
			return this._email.label.text;
		}
	}

	public string Password
	{
		get
		{
			return this._password.label.text;
		}
	}

	private void Start()
	{
		this.ShowSpinner(false);
		// Runs the strength checker once on the initial field text; its return value is not used
		// here.
		this._strengthChecker.CheckPasswordsOk(this._password.text, this._confirmedPassword.text);
	}

	private void OnEnable()
	{
		this.AddDelegates();
	}

	private void OnDisable()
	{
		this.RemoveDelegates();
	}

	private void AddDelegates()
	{
		this._email.onSubmit += new UIInput.OnSubmit(this.OnSubmitEmail);
		this._email.onSelect += new UIInput.OnSelected(this.OnSelectEmail);
		this._username.onSelect += new UIInput.OnSelected(this.OnSelectUsername);
	}

	private void RemoveDelegates()
	{
		// Each removal builds a new delegate for the same method, and delegate equality still
		// matches it, so OnDisable undoes exactly what OnEnable added.
		this._email.onSubmit -= new UIInput.OnSubmit(this.OnSubmitEmail);
		this._email.onSelect -= new UIInput.OnSelected(this.OnSelectEmail);
		this._username.onSelect -= new UIInput.OnSelected(this.OnSelectUsername);
	}

	public void OnSelectEmail(string email)
	{
		this._email.label.ResetFromError();
		this._errorPanel.DismissPanel();
	}

	public void OnSelectUsername(string username)
	{
		this._username.label.ResetFromError();
		this._errorPanel.DismissPanel();
	}

	public void OnSubmitEmail(string email)
	{
		this.CheckEmailOk(true);
	}

	public bool CheckEmailOk(bool handleNow = true)
	{
		// Returns the validator's format check of the email input's current text.
		return this._emailValidator.CheckFormatOk(this._email.text);
	}

	public bool CheckPasswordsOk()
	{
		return this._strengthChecker.CheckPasswordsOk(this._password.text, this._confirmedPassword.text);
	}

	public void Submit()
	{
		this._errorPanel.DismissPanel();
		// Each failing check sets hasError, and no check stops the others from running, so every
		// check runs before the early return.
		bool hasError = !this.CheckEmailOk(false);
		hasError |= !this.CheckUsernameFormat();
		// The terms toggle is found two levels above the terms label, so that hierarchy must stay
		// as it is or GetComponent finds no toggle.
		GameObject termsToggleObject = this._terms.transform.parent.parent.gameObject;
		hasError |= !termsToggleObject.GetComponent<UIToggle>().isChecked;
		bool passwordsOk = this._strengthChecker.CheckPasswordsOk(this._password.text, this._confirmedPassword.text);
		// Example: the email and username are valid and the terms are checked, but the password is
		// weak, so hasError is false while passwordsOk is false, and nothing is raised.
		if (!passwordsOk || hasError)
		{
			return;
		}
		// Reached only when all four checks passed; with no listener attached, submitting does
		// nothing further.
		if (this.OnRegisterClickedDelegate != null)
		{
			this.OnRegisterClickedDelegate(base.gameObject);
		}
	}

	public bool CheckUsernameFormat()
	{
		// Rejects empty text and any text that the shared all-whitespace pattern matches.
		return this._username.text.Length > 0 && !CrossPlatformRegEx.Matches(this._username.text, CrossPlatformRegEx.ALLWHITESPACE_REGEX, true);
	}

	public void Terms()
	{
		// Both tweens last 0.2 seconds and start together, so the panels cross in one motion; Reg
		// runs the same motion in reverse.
		TweenPosition.Begin(this._termsPanel, 0.2f, this._termsOnScreen);
		TweenPosition.Begin(this._regPanel, 0.2f, this._regOffScreen);
	}

	public void Reg()
	{
		TweenPosition.Begin(this._termsPanel, 0.2f, this._termsOffScreen);
		TweenPosition.Begin(this._regPanel, 0.2f, this._regOnScreen);
	}

	public void ShowSpinner(bool active)
	{
		NGUITools.SetActive(this._spinnerGroup, active);
	}

	public void GoLogin()
	{
		if (this.OnGotoLoginClickedDelegate != null)
		{
			this.OnGotoLoginClickedDelegate(base.gameObject);
		}
	}

	public void Error(string error)
	{
		// The text is set before the panel is revealed, so the panel does not appear showing the
		// previous message.
		this._errorLabel.text = error;
		this._errorPanel.RevealPanel();
	}
}
