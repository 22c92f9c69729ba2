/*
 * Drives the login form. It fills the username and password fields from saved PlayerPrefs or
 * localized defaults, validates them on submit, and raises OnLoginClicked or OnNewGameClicked for
 * a listener to act on. Validation rejects empty, whitespace-only or placeholder text. Error and
 * ShowSpinner let that listener report progress and failures back into the form. Submit,
 * StartNewGame, OpenWebPage and OpenForums are public entry points for outside callers.
 */
using System;
using UnityEngine;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Services;

public class LoginNGUI : MonoBehaviour 
{
	public GameObject _spinnerGroup;
	public UIInput _username;
	public UIInput _password;
	public UIImageButton _playButton;
	public UIImageButton _startNewGameButton;
	public UILabel _startNewGameLabel;
	public AttentionAreaSlideOut _errorPanel;
	public UILabel _errorLabel;
	public GameObject _holder;
	public GameObject _webPopup;
	public UIEventListener _webPopupRetryButton;
	public GameObject _progressbarGO;

	private string _lastUsedSessionId;

	/// <summary>
	/// Removing before adding keeps each subscriber at most once, so a repeated subscription never
	/// fires a handler twice per click.
	/// </summary>
	public event LoginClickedDelegate OnLoginClicked
	{
		add
		{
			OnLoginClickedDelegate -= value;
			OnLoginClickedDelegate += value;
		}
		remove
		{
			OnLoginClickedDelegate -= value;
		}
	}

	public event LoginClickedDelegate OnNewGameClicked
	{
		add
		{
			OnNewGameClickedDelegate -= value;
			OnNewGameClickedDelegate += value;
		}
		remove
		{
			OnNewGameClickedDelegate -= value;
		}
	}

	public delegate void LoginClickedDelegate(GameObject go);
	private LoginClickedDelegate OnLoginClickedDelegate;
	private LoginClickedDelegate OnNewGameClickedDelegate;

	public void OpenWebPage()
	{
		// The reset page is built from the current game server URL, so it follows whichever server
		// was selected.
		Application.OpenURL(ClientSingleton.Instance.GameConfig.GameServerUrl + "/password_reset");
	}

	public void OpenForums()
	{
		Application.OpenURL ("https://forums.example/");
	}

	/// <summary>
	/// Reads the label's text, not the input's text that validation checks.
	/// </summary>
	public string Username
	{
		get
		{
			return _username.label.text;
		}
	}

	public string Password
	{
		get
		{
			return _password.label.text;
		}
	}
		
	#region Events

	private void OnEnable()
	{
		AddDelegates();
	}

	private void OnDisable()
	{
		RemoveDelegates();
	}

	private void AddDelegates()
	{
		// Submitting either field only re-runs that field's format check. The result is discarded
		// and no login is raised.
		_username.onSubmit += OnSubmitUsername;
		_password.onSubmit += OnSubmitPassword;
	}

	private void RemoveDelegates()
	{
	}
		
	public void OnSubmitUsername( string username)
	{
		CheckUsernameFormatOk ();
	}

	public void OnSubmitPassword( string password)
	{
		CheckPasswordFormatOk ();
	}
	#endregion

	/// <summary>
	/// Initialisation method.
	/// </summary>
	private void Start()
	{
		bool isTestBuild = true;
		if (!isTestBuild) 
		{
			_holder.SetActive(false);
		}
		ShowSpinner(false);
        // Saved values take priority; when none are stored, the localized defaults are shown as
        // placeholder text.
        string username = PlayerPrefs.GetString("username", L10NUtils.Localize("login_username_default"));        
        string password = PlayerPrefs.GetString("password", L10NUtils.Localize("login_password_default"));
        // Masking is turned on only for a stored password, so the default placeholder stays
        // readable.
        if (!password.Equals(L10NUtils.Localize("login_password_default")))
        {
            _password.isPassword = true;
            _password.label.password = true;
        }
        _username.text = username;
        _password.text = password;

        // The new-game button and its label are shown only in debug builds.
        if (!ClientSingleton.Instance.GameConfig.IsDebug)
        {
            _startNewGameButton.gameObject.SetActive(false);
            _startNewGameLabel.gameObject.SetActive(false);
        }
    }


    public void StartNewGame()
    {
        if (OnNewGameClickedDelegate != null)
            OnNewGameClickedDelegate(gameObject);
    }

	private bool CheckUsernameFormatOk(bool handleNow = true) {
            bool format = CheckUsernameFormat(_username.text);
            return format;
    }

    private bool CheckPasswordFormatOk(bool handleNow = true)
    {
            bool format = CheckPasswordFormat(_password.text);
            return format;
    }

	/// <summary>
	/// Called when the login button was pressed, or done via events from parent objects.
	/// </summary>
    public void Submit()
	{
        bool fail = !CheckUsernameFormatOk( true);
        // The non-short-circuit |= runs both checks even when the username has already failed.
        fail |= !CheckPasswordFormatOk(true);
        if (fail) {
            return;
        }

        if (OnLoginClickedDelegate != null)
			OnLoginClickedDelegate(gameObject);
	}

	private bool CheckUsernameFormat (string username)
	{  
        // A value is valid when it is non-empty, does not match ALLWHITESPACE_REGEX, and does not
        // equal the localized text of the field's UILocalize key. Untouched placeholder text
        // therefore fails, and a field without UILocalize skips that last test.
        if (username.Length > 0 && !CrossPlatformRegEx.Matches(username, CrossPlatformRegEx.ALLWHITESPACE_REGEX, true))
        {
            UILocalize ucl = _username.GetComponent<UILocalize>();
            if (ucl != null && username.Equals(L10NUtils.Localize(ucl.key)))
            {
                return false;
            }
            return true;
        }

        return false;
	}

	private bool CheckPasswordFormat (string password)
	{  
        if (password.Length > 0 && !CrossPlatformRegEx.Matches(password, CrossPlatformRegEx.ALLWHITESPACE_REGEX, true))
        {
            UILocalize ucl = _password.GetComponent<UILocalize>();
            if (ucl != null && password.Equals(L10NUtils.Localize(ucl.key)))
            {
                return false;
            }
            return true;
        }

        return false;
	}




	public void ActivateAccount()
	{
		(ClientSingleton.Instance.TransitionManager as TransitionManager).LoadScene("terms", true);
	}

	/// <summary>
	/// Toggles the spinner on and off.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void ShowSpinner(bool active)
	{
		NGUITools.SetActive(_spinnerGroup, active);
	}

	public void Error(string message)
	{
		bool isDebug = true;
		// The progress bar is hidden on every call. The message appears only when both the label
		// and the slide-out panel are assigned, and the holder is shown again with it.
		_progressbarGO.SetActive (false);

		if (isDebug) 
		{
			ShowSpinner (false);

			if (_errorLabel != null && _errorPanel != null) 
			{
				_errorLabel.text = message;
				_errorPanel.RevealPanel (); 
				_holder.SetActive (true);
			}
		} 
		else 
		{
			_webPopup.SetActive (true);
		}
	}

	private enum ErrorStringKeys
	{
		UsernameBlank,
		PasswordBlank
	}
}
