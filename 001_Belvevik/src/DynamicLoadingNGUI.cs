/*
 * Drives the loading and login screen: it turns the state pushed into it into visible panels,
 * status text, progress and error text, and turns button clicks into blackboard writes through a
 * DynamicLoadingNGUIMediator. Start builds the mediator, registers its events, wires every click
 * handler, and only then asks the mediator to begin asset initialisation, so input can already be
 * routed when loading starts. SetUIState, SetErrorValues, SetStatusText, ProgressUpdate and
 * SetProgressBarState are the public ways the view is updated. The current state lives in _state,
 * and HandleProgressClick and SetUIState both read it. A request from Startup to load the game
 * starts the settlement scene load until the object is destroyed.
 */
using UnityEngine;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Events;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Services;

public class DynamicLoadingNGUI : Belvevik.Shared.UI.MediatedUi
{
	/// <summary>
	/// Screen states; SetUIState derives which groups are visible from the one current value.
	/// </summary>
	public enum DynamicLoadingUIState
	{
		DLUIS_UNSET,
		DLUIS_ERROR,
		DLUIS_DEBUG_LANG_SELECT,

		// Normal
		DLUIS_ASSET_LOADING,
		DLUIS_FINDING_ACCOUNT,
		DLUIS_NEW_ACCOUNT,
		DLUIS_LOGIN_CONTINUE,
		DLUIS_LOGGING_IN,

		// Debug Mode
		DLUIS_MANUAL_ACCOUNT_HANDLING_LOGIN,
		DLUIS_MANUAL_ACCOUNT_HANDLING_REGISTER
	};

	/// <summary>
	/// Selects which of the two serialized sprites the progress bar draws with.
	/// </summary>
	public enum DynamicLoadingProgressBarState
	{
		DLPBS_ORANGE,
		DLPBS_BLUE
	};
	[SerializeField]
	private UILabel _statusLabel;

	[SerializeField]
	private GameObject _progressBarHolder;

	[SerializeField]
	private SimpleProgressBar _progressBar;

	[SerializeField]
	private UISprite _orangeProgressBar;

	[SerializeField]
	private UISprite _blueProgressBar;

	[SerializeField]
	private GameObject _errorGroup;

	[SerializeField]
	private UILabel _errorTextDisplay;

	[SerializeField]
	private UIImageButton _restartButton;

	[SerializeField]
	private UILabel _techSupportLabel;

	[SerializeField]
	private GameObject _socialConnectAreaGO;

	[SerializeField]
	private GameObject _localizeTestSelectGO;

	[SerializeField]
	private GameObject _accountManagementGO;

	[SerializeField]
	private UIImageButton _startNewGameButton;

	[SerializeField]
	private UIImageButton _continueOnlyOption;

	[SerializeField]
	private UIImageButton _continueWithManage;

	[SerializeField]
	private UIImageButton _accountButton;

	[SerializeField]
	private UIImageButton _linkAccountButton;

	// DEBUG MODE STUFF

	[SerializeField]
	private GameObject _debugManagementHolder;

	[SerializeField]
	private LoginNGUI _debugLoginArea;

	[SerializeField]
	private GameObject _debugLoginHolder;

	[SerializeField]
	private RegistrationNGUI _debugRegisterArea;

	[SerializeField]
	private GameObject _debugRegisterHolder;


	/// <summary>
	/// Starts as UNSET so the first SetUIState call with any real state passes its change check.
	/// </summary>
	DynamicLoadingUIState _state = DynamicLoadingUIState.DLUIS_UNSET;

	/// <summary>
	/// Starts as orange, so a first SetProgressBarState(orange) changes nothing and the bar keeps
	/// the sprite it was given in the scene.
	/// </summary>
	DynamicLoadingProgressBarState _progressBarState = DynamicLoadingProgressBarState.DLPBS_ORANGE;

	

	void Start()
	{

		_mediator = new DynamicLoadingNGUIMediator(this);

		(_mediator as DynamicLoadingNGUIMediator).RegisterEvents();

		// Hidden from the start, even before any SetUIState call.
		_errorGroup.SetActive(false);

		// The label text doubles as the link that OnClickErrorUrl opens.
		_techSupportLabel.text = ClientSingleton.Instance.GameConfig.TechnicalSupportUrl;

		// Removing each handler before adding it keeps it attached at most once, even if this
		// listener already holds it.
		UIEventListener.Get(_continueOnlyOption.gameObject).onClick -= HandleContinueClick;
		UIEventListener.Get(_continueWithManage.gameObject).onClick -= HandleContinueClick;
		UIEventListener.Get(_startNewGameButton.gameObject).onClick -= HandleNewGameClick;
		UIEventListener.Get(_accountButton.gameObject).onClick -= HandleAccountsClick;
		UIEventListener.Get(_restartButton.gameObject).onClick -= HandleReset;
		UIEventListener.Get(_progressBarHolder.gameObject).onClick -= HandleProgressClick;

		UIEventListener.Get(_continueOnlyOption.gameObject).onClick += HandleContinueClick;
		UIEventListener.Get(_continueWithManage.gameObject).onClick += HandleContinueClick;
		UIEventListener.Get(_startNewGameButton.gameObject).onClick += HandleNewGameClick;
		UIEventListener.Get(_accountButton.gameObject).onClick += HandleAccountsClick;
		UIEventListener.Get(_restartButton.gameObject).onClick += HandleReset;
		UIEventListener.Get(_progressBarHolder.gameObject).onClick += HandleProgressClick;


		// The debug login and register panels use the same remove-then-add pattern, so their
		// callbacks also fire only once per click.
		_debugLoginArea.OnLoginClicked -= HandleManualLoginClick;
		_debugLoginArea.OnNewGameClicked -= HandleOpenRegistrationClick;
		_debugRegisterArea.OnRegisterClicked -= HandleManualCreationClick;
		_debugRegisterArea.OnGotoLoginClicked -= HandleAccountsClick;

		_debugLoginArea.OnLoginClicked += HandleManualLoginClick;
		_debugLoginArea.OnNewGameClicked += HandleOpenRegistrationClick;
		_debugRegisterArea.OnRegisterClicked += HandleManualCreationClick;
		_debugRegisterArea.OnGotoLoginClicked += HandleAccountsClick;

		(_mediator as DynamicLoadingNGUIMediator).HandleAssetInitRequest();

		UpdateInterval = 0.1f;

		// Unsubscribed in OnDestroy, so a destroyed screen no longer starts a scene load.
		Startup.OnRequestToLoadGameDelegate += LoadSettlement;

	}

	override protected void OnDestroy()
	{
		// Removed before base.OnDestroy so the delegate drops this object before the base class
		// cleans up.
		Startup.OnRequestToLoadGameDelegate -= LoadSettlement;

		base.OnDestroy();
	}

	/// <summary>
	/// Tapping the progress bar counts as Continue only in LOGIN_CONTINUE; in every other state the
	/// tap does nothing.
	/// </summary>
	private void HandleProgressClick(GameObject go)
	{
		if (_state == DynamicLoadingUIState.DLUIS_LOGIN_CONTINUE)
		{
			HandleContinueClick(go);
		}
	}

	/// <summary>
	/// Continue buttons do not act directly; they set a true flag on the blackboard under the
	/// continue key.
	/// </summary>
	private void HandleContinueClick(GameObject go)
	{
		(_mediator as DynamicLoadingNGUIMediator).SetBlackboardValue("load_continue_clicked", null, true);
	}

	private void HandleNewGameClick(GameObject go)
	{
		(_mediator as DynamicLoadingNGUIMediator).SetBlackboardValue("load_new_clicked", null, true);
	}

	private void HandleAccountsClick(GameObject go)
	{
		(_mediator as DynamicLoadingNGUIMediator).SetBlackboardValue("load_accounts_clicked_key", null, true);
	}


	/// <summary>
	/// Sets the click flag and then stores the credentials; the login area's Username goes into the
	/// email key.
	/// </summary>
	private void HandleManualLoginClick(GameObject go)
	{
		(_mediator as DynamicLoadingNGUIMediator).SetBlackboardValue("load_login_clicked_key", null, true);
		(_mediator as DynamicLoadingNGUIMediator).SetBlackboardValue("load_manual_email_key", null, _debugLoginArea.Username);
		(_mediator as DynamicLoadingNGUIMediator).SetBlackboardValue("load_manual_password_key", null, _debugLoginArea.Password);

	}

	/// <summary>
	/// Registration stores the click flag plus email, password and username under the
	/// manual-account keys.
	/// </summary>
	private void HandleManualCreationClick(GameObject go)
	{
		(_mediator as DynamicLoadingNGUIMediator).SetBlackboardValue("load_create_account_clicked", null, true);
		(_mediator as DynamicLoadingNGUIMediator).SetBlackboardValue("load_manual_email_key", null, _debugRegisterArea.Email);
		(_mediator as DynamicLoadingNGUIMediator).SetBlackboardValue("load_manual_password_key", null, _debugRegisterArea.Password);
		(_mediator as DynamicLoadingNGUIMediator).SetBlackboardValue("load_manual_username_key", null, _debugRegisterArea.Username);	
	}

	private void HandleOpenRegistrationClick(GameObject go)
	{
		(_mediator as DynamicLoadingNGUIMediator).SetBlackboardValue("load_open_register_clicked", null, true);
	}

	/// <summary>
	/// The mediator is told about the reset before the scene reloads, while this object still
	/// exists.
	/// </summary>
	private void HandleReset(GameObject go)
	{
		(_mediator as DynamicLoadingNGUIMediator).ResetSceneCalled();

		ClientSingleton.Instance.TransitionManager.ReloadCurrentScene();
	}

	/// <summary>
	/// Offline errors get a fixed message without a support code. Every other type picks a template
	/// by area and fills its {0} with the support code. An area not listed in the switch leaves the
	/// template empty, so the label is cleared.
	/// </summary>
	public void SetErrorValues(DynamicLoadingNGUIMediator.LoadLoginErrorArea area, Startup.DownloadIssueType type, int subType, string message)
	{
		string localize = string.Empty;

		if (type != Startup.DownloadIssueType.offline)
		{
			switch(area)
			{
				case DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_VERSION:
					localize = L10NUtils.Localize("download_error_version");
					break;

				case DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_BUNDLES:
					localize = L10NUtils.Localize("download_error_asset_failed");
					break;

				case DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION:
				case DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN:
					localize = L10NUtils.Localize("login_error_all");
					break;
			}

			localize = string.Format(localize, GetSupportCode(area, type, subType, message));
		}
		else
		{
			localize = L10NUtils.Localize("download_error_offline");
		}


		_errorTextDisplay.text = localize;
	}

	/// <summary>
	/// Builds the support code as three-digit area and type numbers, then subtype, then message,
	/// then a debug line. For example, area 2, type 5, subtype 7 and message "timeout" give
	/// "002005:7", a newline, "timeout", and a newline. The area and type names are appended only
	/// when the config is in debug mode.
	/// </summary>
	string GetSupportCode(DynamicLoadingNGUIMediator.LoadLoginErrorArea area, Startup.DownloadIssueType type, int subType, string message)
	{
		string debugSection = string.Empty;
		if (ClientSingleton.Instance.GameConfig.IsDebug)
		{
			debugSection = area.ToString() + "::" + type.ToString();
		}

		string code = string.Format("{0}{1}:{2}\n{3}\n{4}", ((int)area).ToString("D3"), ((int)type).ToString("D3"), subType.ToString(), message, debugSection);


		return code;
	}

	/// <summary>
	/// Does nothing when the state is unchanged. Otherwise it recomputes the visibility of every
	/// group from the new state, so each state shows exactly its own panels.
	/// </summary>
	public void SetUIState(DynamicLoadingUIState state)
	{
		if (_state != state)
		{
			_state = state;

			bool isDebug = ClientSingleton.Instance.GameConfig.IsDebug;

			_errorGroup.SetActive(_state == DynamicLoadingUIState.DLUIS_ERROR);

			_localizeTestSelectGO.SetActive(_state == DynamicLoadingUIState.DLUIS_DEBUG_LANG_SELECT);

			// The progress bar stays visible through loading, account detection, login and the
			// continue prompt.
			_progressBarHolder.SetActive(_state == DynamicLoadingUIState.DLUIS_ASSET_LOADING
			                          ||_state == DynamicLoadingUIState.DLUIS_FINDING_ACCOUNT
			                          ||_state == DynamicLoadingUIState.DLUIS_LOGGING_IN
			                          ||_state == DynamicLoadingUIState.DLUIS_LOGIN_CONTINUE);

			_accountManagementGO.SetActive(_state == DynamicLoadingUIState.DLUIS_NEW_ACCOUNT
			                            || _state == DynamicLoadingUIState.DLUIS_LOGIN_CONTINUE);
			// Child buttons are only updated while their parent is active; while it is hidden they
			// keep their last settings.
			if (_accountManagementGO.activeSelf)
			{
				_startNewGameButton.gameObject.SetActive(_state == DynamicLoadingUIState.DLUIS_NEW_ACCOUNT);
				// Debug builds show continue-with-manage plus the account button, and release
				// builds show the plain continue button, so only one continue button is visible in
				// LOGIN_CONTINUE.
				_continueWithManage.gameObject.SetActive(_state == DynamicLoadingUIState.DLUIS_LOGIN_CONTINUE && isDebug);
				_accountButton.gameObject.SetActive(isDebug);
				_continueOnlyOption.gameObject.SetActive(_state == DynamicLoadingUIState.DLUIS_LOGIN_CONTINUE && !isDebug);
			}

			_debugManagementHolder.SetActive(_state == DynamicLoadingUIState.DLUIS_MANUAL_ACCOUNT_HANDLING_LOGIN
			                              || _state == DynamicLoadingUIState.DLUIS_MANUAL_ACCOUNT_HANDLING_REGISTER);
			if (_debugManagementHolder.activeSelf)
			{
				_debugLoginHolder.SetActive(_state == DynamicLoadingUIState.DLUIS_MANUAL_ACCOUNT_HANDLING_LOGIN);
				_debugRegisterHolder.SetActive(_state == DynamicLoadingUIState.DLUIS_MANUAL_ACCOUNT_HANDLING_REGISTER);
			}

			// Only three states set the status text; every other state leaves the previous label
			// text, including text set through SetStatusText.
			switch (_state)
			{
			case DynamicLoadingUIState.DLUIS_ASSET_LOADING:
				_statusLabel.text = L10NUtils.Localize("dynamic_loading_assets_label");
				break;
		
			case DynamicLoadingUIState.DLUIS_FINDING_ACCOUNT:
				_statusLabel.text = L10NUtils.Localize("login_detect_account");
				break;
				
			case DynamicLoadingUIState.DLUIS_LOGGING_IN:
				_statusLabel.text = L10NUtils.Localize("login_progress_01");
				break;
			}
		}
	}

	public void SetStatusText(string newStatus)
	{
		_statusLabel.text = newStatus;
	}

	/// <summary>
	/// Starts loading the "settlement" scene in response to Startup's load-game request.
	/// </summary>
	void LoadSettlement ()
	{

		// Just triggers the load and lets the load code handle the transition
		ClientSingleton.Instance.TransitionManager.LoadScene("settlement", true);
	}

	public void ProgressUpdate(float progress)
	{
		_progressBar.Progress = progress;
	}

	/// <summary>
	/// Swaps only the sprite reference the bar fills with; the current progress value is left as it
	/// is.
	/// </summary>
	public void SetProgressBarState(DynamicLoadingProgressBarState state)
	{
		if (_progressBarState != state)
		{
			_progressBarState = state;

			switch (_progressBarState)
			{
			case DynamicLoadingProgressBarState.DLPBS_BLUE:
				_progressBar.ProgressSprite = _blueProgressBar;
				break;

			case DynamicLoadingProgressBarState.DLPBS_ORANGE:
				_progressBar.ProgressSprite = _orangeProgressBar;
				break;

			}
		}
	}


	/// <summary>
	/// Opens whatever the tech support label currently shows, which Start set from the config URL.
	/// </summary>
	void OnClickErrorUrl()
	{
		Application.OpenURL(_techSupportLabel.text);
	}
}
