/*
 * Runs the settings screen. Sliders, checkboxes and buttons are wired to audio volumes, camera
 * zoom sensitivity and PlayerPrefs flags kept per account, and to support, achievements,
 * leaderboards and sign-in actions. Awake creates the SettingsPanelMediator before anything else
 * can run, because every key helper asks it for the account id. InitUI must run before ShowUI,
 * since it fetches the PanZoom that ShowUI and ZoomSensitivityChanged read. ShowUI reloads control
 * values, clears and re-requests the lifetime spend, and starts polling the Play Games sign-in
 * state, which HideUI stops. Contact support waits up to five seconds for that spend, then opens a
 * browser with the encoded parameters.
 */
using System;
using System.Collections;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using GooglePlayGames;
using Belvevik.StateManager.API;

/// <summary>
/// Implements IUIManaged so the UI state manager can drive InitUI, ShowUI and HideUI. The _mediator
/// field is inherited from MediatedUi and always holds a SettingsPanelMediator here.
/// </summary>
public class SettingsPanel : MediatedUi, IUIManaged
{
#pragma warning disable 0649
	[SerializeField]
	UIEventListener _closeButton;

	[SerializeField]
	GameObject _holder;

	[SerializeField]
	UILabel _version;
	[SerializeField]
	UILabel _accountName;

	[SerializeField]
	UISlider _sliderSound;

	[SerializeField]
	UISlider _sliderMusic;

	[SerializeField]
	UISlider _sliderZoom;

	[SerializeField]
	SettingsCheckbox _gold;

	[SerializeField]
	UIEventListener _changeNameBtn;

	[SerializeField]
	UIEventListener _contactSupport;

	[SerializeField]
	SettingsCheckbox _notificationBuilder;

	[SerializeField]
	SettingsCheckbox _notificationRecruiter;

	[SerializeField]
	SettingsCheckbox _notificationResearcher;

	[SerializeField]
	GameObject _languageGO;

    [SerializeField]
    GameObject _viewAchievementsGO;

    [SerializeField]
    UIEventListener _viewAchievementsBtn;

    [SerializeField]
    UIEventListener _viewAchievementsBtnAndroid;

    [SerializeField]
    UIEventListener _viewLeaderboardsBtnAndroid;

    [SerializeField]
    UIEventListener _signInBtnAndroid;
#pragma warning restore 0649

    private IUIStateManager _stateManager;
	private AudioManager _audioManager;
	private PanZoom _panZoom;
    /// <summary>
    /// These legacy keys carry no account suffix, so all accounts on the device shared them.
    /// DeleteLegacyKeys removes them.
    /// </summary>
    private static readonly string LEGACY_GOLD_CONFIRM_PLAYER_PREF_KEY = "GoldConfirm";
    private static readonly string LEGACY_SET_NAME_PLAYER_PREF_KEY = "NameChanged";
    private static readonly string LEGACY_ZOOM_SLIDER_PLAYER_PREF_KEY = "ZoomSlider";
    private static readonly string LEGACY_ZOOM_SENSITIVITY_PLAYER_PREF_KEY = "ZoomSensitivity";
    private static readonly string LEGACY_BUILDER_LN_PREF_KEY = "ntfn_builder_queue";
    private static readonly string LEGACY_RECRUITER_LN_PREF_KEY = "ntfn_recruiter_queue";
    private static readonly string LEGACY_RESEARCHER_LN_PREF_KEY = "ntfn_researcher_queue";

    /// <summary>
    /// Each {0} is filled with the mediator's account id by the Get*Key helpers. For example,
    /// "GoldConfirm_{0}" with id "abc" becomes "GoldConfirm_abc", so every account keeps its own
    /// flags.
    /// </summary>
    public static readonly string SET_NAME_PLAYER_PREF_KEY = "NameChanged_{0}";
    public static readonly string ZOOM_SLIDER_PLAYER_PREF_KEY = "ZoomSlider_{0}";
    public static readonly string ZOOM_SENSITIVITY_PLAYER_PREF_KEY = "ZoomSensitivity_{0}";
    public static readonly string GOLD_CONFIRM_PLAYER_PREF_KEY = "GoldConfirm_{0}";

    // Notification settings
    public static readonly string BUILDER_LN_PREF_KEY = "ntfn_builder_queue_{0}";
    public static readonly string RECRUITER_LN_PREF_KEY = "ntfn_recruiter_queue_{0}";
    public static readonly string RESEARCHER_LN_PREF_KEY = "ntfn_researcher_queue_{0}";

    void Awake()
	{
		// The close button only asks the state manager to hide this panel's game object.
		_closeButton.onClick += delegate(GameObject go) {
			ClientSingleton.Instance.UIStateManager.HideUI(this.gameObject);
		};

		string bundleVersion = ClientSingleton.Instance.KotrBundleVersion;

		// If the bundle version is null or empty, the label keeps the text it already has in the
		// prefab.
		if (!string.IsNullOrEmpty(bundleVersion))
		{
			_version.text = bundleVersion;
		}

		

		_audioManager = ClientSingleton.Instance.AudioManager;
		_stateManager = ClientSingleton.Instance.UIStateManager;

		// The mediator must exist before any handler or key helper runs, because those helpers
		// cast _mediator to SettingsPanelMediator.
		_mediator = new SettingsPanelMediator(this);
		_mediator.RegisterEvents();

		
		// Event registrations for buttons
		_sliderSound.onValueChange -= SoundVolumeChanged;
		_sliderSound.onValueChange += SoundVolumeChanged;

		_sliderMusic.onValueChange -= MusicVolumeChanged;
		_sliderMusic.onValueChange += MusicVolumeChanged;

		_sliderZoom.onValueChange -= ZoomSensitivityChanged;
		_sliderZoom.onValueChange += ZoomSensitivityChanged;

        _viewAchievementsBtnAndroid.onClick -= ViewAchievements;
        _viewAchievementsBtnAndroid.onClick += ViewAchievements;

        _viewLeaderboardsBtnAndroid.onClick -= ViewLeaderboards;
        _viewLeaderboardsBtnAndroid.onClick += ViewLeaderboards;

        _signInBtnAndroid.onClick -= SignInToGoogle;
        _signInBtnAndroid.onClick += SignInToGoogle;

        // Checkbox changes are written at once to account-specific PlayerPrefs keys.
        _gold.GetCheckbox().onStateChange -= EnableDisableGoldConfirm;
		_gold.GetCheckbox().onStateChange += EnableDisableGoldConfirm;

		_notificationBuilder.GetCheckbox().onStateChange -= EnableDisableBuilderNotification;
		_notificationBuilder.GetCheckbox().onStateChange += EnableDisableBuilderNotification;

		_notificationRecruiter.GetCheckbox().onStateChange -= EnableDisableRecruiterNotification;
		_notificationRecruiter.GetCheckbox().onStateChange += EnableDisableRecruiterNotification;

		_notificationResearcher.GetCheckbox().onStateChange -= EnableDisableResearcherNotification;
		_notificationResearcher.GetCheckbox().onStateChange += EnableDisableResearcherNotification;



        // This uses plain assignment rather than +=, so it replaces any other click handler
        // already on this listener.
        _contactSupport.onClick = ContactSupport;

        // Sets the sign-in and social button visibility once here. ShowUI keeps it current after
        // that.
        UpdateSocialButtonStates();

        // On confirm, input that passes the profanity filter goes to the mediator. The server
        // reply reaches SettingsPanelMediator.NameChanged, which calls SetName on success.
        // Filtered input gets the invalid-name alert, and a cancelled dialog does nothing.
        _changeNameBtn.onClick = delegate(GameObject arg0) {
			
			
			// Prompt to update name
			Utilities.ShowInputAlert(
			 L10NUtils.Localize("player_change_name_dialog_title"),
			 L10NUtils.Localize("player_change_name_dialog_body"),
			 L10NUtils.Localize("player_change_name_dialog_default"),
			 18,
             true,
			 delegate(InputAlert.Action action, string input)
			 {
				if(action == InputAlert.Action.confirmed)
				{
					if(!ClientSingleton.Instance.SwearFilter.ContaintsProfanity(input))
					{
						((SettingsPanelMediator)_mediator).RequestNameChange(input);
					}else{
						// The error alert is shown 0.35 seconds later through the ShowAlert
						// coroutine, not at once.
						StartCoroutine(ShowAlert());
					}
				}
			 }
			 );
	    };

        // Re-reads the gold-confirm flag into its checkbox every 0.2 seconds from the start, so a
        // value written to that key by other code shows up here.
        InvokeRepeating("CheckSetting", 0f, 0.2f);
    } // end Awake

	IEnumerator ShowAlert()
	{
		yield return new WaitForSeconds(0.35f);
		Utilities.ShowAlert(Alert.AlertType.confirmOnly,
		   					L10NUtils.Localize("player_change_name_result_error_title"),
			               	L10NUtils.Localize("player_change_name_result_error_body_invalid"));
	}

    void Logout(GameObject go)
    {
		ClientSingleton.Instance.TransitionManager.LoadScene("dynamicloading", true);
    }

	/// <summary>
	/// The mediator calls this after a name change succeeds. Storing 1 under the account's name key
	/// makes InitUI keep the change button disabled on later openings.
	/// </summary>
	public void SetName(string userName)
	{
		_accountName.text = string.Format(L10NUtils.Localize("settings_account"), userName);

		_changeNameBtn.GetComponent<UIImageButton>().enabled = false;

		PlayerPrefs.SetInt(GetNameKey(), 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Each slider change is applied to the matching audio source manager and saved at once.
	/// </summary>
	void SoundVolumeChanged(float val)
	{
		_audioManager.SoundEffectsSourceManager.Volume = val;
		_audioManager.SoundEffectsSourceManager.SavePlayerSettings();
	}
	void MusicVolumeChanged(float val)
	{
		_audioManager.MusicSourceManager.Volume = val;
		_audioManager.MusicSourceManager.SavePlayerSettings();
	}

	/// <summary>
	/// Depends on _panZoom, which InitUI assigns. The new value is also stored under the account's
	/// zoom key.
	/// </summary>
	void ZoomSensitivityChanged(float val)
	{
		_panZoom.ZoomSensitivity = val;
		PlayerPrefs.SetFloat(GetZoomSensitivityKey(), val);
		PlayerPrefs.Save();
	}

	void EnableDisableZoomSlider(bool state)
	{
		// Note that we now have a setting that enables/disables zoom PER player instance
        PlayerPrefs.SetInt(GetZoomSliderKey(), state ? 1 : 0); // Enable/Disable mouse zoom per player
        PlayerPrefs.Save();
	}

	/// <summary>
	/// Flags are stored as 1 when checked and 0 when not. CheckSetting and ShowUI treat only 1 as
	/// checked.
	/// </summary>
	void EnableDisableGoldConfirm(bool state)
	{
		PlayerPrefs.SetInt(GetGoldConfirmKey(), state ? 1 : 0);
		PlayerPrefs.Save();
	}

	void EnableDisableBuilderNotification(bool state)
	{
		PlayerPrefs.SetInt(GetBuilderNotificationKey(), state ? 1 : 0);
		PlayerPrefs.Save();
	}

	void EnableDisableRecruiterNotification(bool state)
	{
		PlayerPrefs.SetInt(GetRecruiterNotificationKey(), state ? 1 : 0);
		PlayerPrefs.Save();
	}

	void EnableDisableResearcherNotification(bool state)
	{
		PlayerPrefs.SetInt(GetResearcherNotificationKey(), state ? 1 : 0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// When the key is missing, the checkbox is left as it is. ShowUI shows a missing key as
	/// checked.
	/// </summary>
	void CheckSetting()
	{
		if(PlayerPrefs.HasKey(GetGoldConfirmKey()))
		{
			_gold.GetCheckbox().isChecked = PlayerPrefs.GetInt(GetGoldConfirmKey()) == 1? true:false;
		}
	}

	#region Player Prefs keys
	/// <summary>
	/// Every key helper asks the mediator for the account id on each call, so the keys follow the
	/// account currently returned by the accounts service.
	/// </summary>
	string GetNameKey()
	{
		return string.Format(SET_NAME_PLAYER_PREF_KEY, (_mediator as SettingsPanelMediator).GetAccountId());
	}

	string GetGoldConfirmKey()
	{
		return string.Format(GOLD_CONFIRM_PLAYER_PREF_KEY, (_mediator as SettingsPanelMediator).GetAccountId());
	}

	string GetZoomSliderKey()
	{
		return string.Format(ZOOM_SLIDER_PLAYER_PREF_KEY, (_mediator as SettingsPanelMediator).GetAccountId());
	}

	string GetZoomSensitivityKey()
	{
		return string.Format(ZOOM_SENSITIVITY_PLAYER_PREF_KEY, (_mediator as SettingsPanelMediator).GetAccountId());
	}

	string GetBuilderNotificationKey()
	{
		return string.Format(BUILDER_LN_PREF_KEY, (_mediator as SettingsPanelMediator).GetAccountId());
	}

	string GetRecruiterNotificationKey()
	{
		return string.Format(RECRUITER_LN_PREF_KEY, (_mediator as SettingsPanelMediator).GetAccountId());
	}

	string GetResearcherNotificationKey()
	{
		return string.Format(RESEARCHER_LN_PREF_KEY, (_mediator as SettingsPanelMediator).GetAccountId());
	}
	#endregion

	/// <summary>
	/// Removes each device-wide legacy key that exists, so only account-suffixed keys remain. One
	/// Save at the end writes all deletions. InitUI calls this every time the panel is initialised.
	/// </summary>
	void DeleteLegacyKeys()
	{
		// will clean up some prefs
		// Per user instead of all users
		if(PlayerPrefs.HasKey(LEGACY_SET_NAME_PLAYER_PREF_KEY))
		{
			PlayerPrefs.DeleteKey(LEGACY_SET_NAME_PLAYER_PREF_KEY );
		}

		if(PlayerPrefs.HasKey(LEGACY_GOLD_CONFIRM_PLAYER_PREF_KEY))
		{
			PlayerPrefs.DeleteKey(LEGACY_GOLD_CONFIRM_PLAYER_PREF_KEY );
		}

		if(PlayerPrefs.HasKey(LEGACY_ZOOM_SLIDER_PLAYER_PREF_KEY))
		{
			PlayerPrefs.DeleteKey(LEGACY_ZOOM_SLIDER_PLAYER_PREF_KEY );
		}

		if(PlayerPrefs.HasKey(LEGACY_ZOOM_SENSITIVITY_PLAYER_PREF_KEY))
		{
			PlayerPrefs.DeleteKey(LEGACY_ZOOM_SENSITIVITY_PLAYER_PREF_KEY );
		}

		if(PlayerPrefs.HasKey(LEGACY_BUILDER_LN_PREF_KEY))
		{
			PlayerPrefs.DeleteKey(LEGACY_BUILDER_LN_PREF_KEY );
		}

		if(PlayerPrefs.HasKey(LEGACY_RECRUITER_LN_PREF_KEY))
		{
			PlayerPrefs.DeleteKey(LEGACY_RECRUITER_LN_PREF_KEY );
		}

		if(PlayerPrefs.HasKey(LEGACY_RESEARCHER_LN_PREF_KEY))
		{
			PlayerPrefs.DeleteKey(LEGACY_RESEARCHER_LN_PREF_KEY );
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Checks once per frame until the mediator holds a spend value or five seconds of Time.time
	/// have passed, then contacts support either way.
	/// </summary>
	IEnumerator WaitForTotalSpendCallback()
	{
		float callDelay = UnityEngine.Time.time;
		SettingsPanelMediator mediator = (SettingsPanelMediator) this._mediator;

		//Delay the call until we get some results or until the delay passes
		while(mediator.lifeTimeSpend == null && (UnityEngine.Time.time - callDelay) < 5)
		{
			yield return null;
		}

		//zero is fine/no problem, since the issue we are trying to fix was leaving
		//the value null so we have no issues as long it is not null.
		ContactMobileSupport();

	}

    void ViewLeaderboards(GameObject button) {
        ClientSingleton.Instance.ShowLeaderboards();
    }

    void ViewAchievements(GameObject button) {
        ClientSingleton.Instance.ShowAchievements();
    }

	/// <summary>
	/// ShowUI has already cleared lifeTimeSpend and re-requested it, so the wait below expects the
	/// reply to that request.
	/// </summary>
	void ContactSupport(GameObject button)
	{
        StartCoroutine(WaitForTotalSpendCallback());
	}

	/// <summary>
	/// Spend is sent as whole hundredths, truncated by the int cast. For example, 12.345 gives
	/// 1234.5, which becomes 1234. A null spend sends 0.
	/// </summary>
	private void ContactMobileSupport()
	{
		int lifeTimeSpend = 0;

		double? getSpend = ((SettingsPanelMediator)_mediator).lifeTimeSpend;
		if(getSpend != null)
		{
			lifeTimeSpend = (int)(getSpend.Value*100);
		}

		bool IsWelvodexDebugMode = CrossComs.IsWelvodexDebugMode();
		Belvevik.Kotr.Services.ClientConfig.GameConfig config = ClientSingleton.Instance.GameConfig;
		bool IsUserMode = !config.ShowDevTools && !IsWelvodexDebugMode;
		
		UserAccount user = (_mediator as SettingsPanelMediator).GetUserAccount();
		// The platform user id falls back to the account's InstanceAccountId when it is null or
		// empty.
		string privetorId = CrossComs.GetPrivetorUserId();
		
		if(string.IsNullOrEmpty(privetorId) && user != null)
			privetorId = user.InstanceAccountId;

		// An empty or null tracking id from CrossComs is replaced by the account's
		// AquisitionPartnerTrackingID.
		string naid = CrossComs.GetPrivetorNaid();
		if(naid == null || string.IsNullOrEmpty(naid))
		{
			naid = user.AquisitionPartnerTrackingID;
		}
		
		// The support page opens only when both ids are non-null. Otherwise an error is logged and
		// nothing opens.
		if((naid != null) && (privetorId != null))
		{
			// Each value is URL-escaped on its own, so an '&' or '=' inside a value cannot split
			// the parameter string built below.
			string NAID = WWW.EscapeURL(naid);
			string GAME_ID = WWW.EscapeURL("186");
			string GAME_SHORT = WWW.EscapeURL("kotrm_186");
			string GAME_NETWORK_NAME = WWW.EscapeURL("android");
			string GAME_NETWORK_ID = WWW.EscapeURL("4");
			string USER_ID = WWW.EscapeURL(privetorId);
			string DATE = WWW.EscapeURL(CrossComs.GetPrivetorDateJoined());
			string LIFETIME_SPEND = WWW.EscapeURL("" + lifeTimeSpend);
			string LANGUAGE = WWW.EscapeURL(L10NUtils.GetCurrentLanguageCode());
			string GEO_IP = WWW.EscapeURL(CrossComs.GetPrivetorCountryCode());
			string SHARD = WWW.EscapeURL("" + user.InstanceId);
			string PlayerName = WWW.EscapeURL( ((_mediator as SettingsPanelMediator).GetKingdomName()));
			// The release falls back to "1.0.0" when no bundle version is set.
			string Release = (String.IsNullOrEmpty(ClientSingleton.Instance.KotrBundleVersion)) ? "1.0.0" : ClientSingleton.Instance.KotrBundleVersion;
			string Release_URL = WWW.EscapeURL(Release);
			string OS_VERSION = WWW.EscapeURL(SystemInfo.operatingSystem);
			string OS_SYSTEM = WWW.EscapeURL("Android");
			string MODEL = WWW.EscapeURL(SystemInfo.deviceModel);
			string UNIQUEID = WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier);
			string Carrier = WWW.EscapeURL(String.IsNullOrEmpty(CrossComs.GetCarrierName()) ? "Unknown" : CrossComs.GetCarrierName());

			// The arguments must stay in the same order as placeholders 0 to 17. player_id is
			// always sent empty.
			string support_parms_verbose = string.Format("&naid={0}&user_id={1}&player_id=&game_id={2}&game_short={3}&game_network_name={4}&game_network_id={5}&date_joined={6}&lifetime_spend={7}&language={8}&geo_ip={9}&shard={10}&player_name={11}&release={12}&os_version={13}&os_system={14}&device_model={15}&device_id={16}&carrier={17}",NAID,USER_ID,GAME_ID,GAME_SHORT,GAME_NETWORK_NAME,GAME_NETWORK_ID,DATE,LIFETIME_SPEND,LANGUAGE,GEO_IP,SHARD,PlayerName,Release_URL,OS_VERSION,OS_SYSTEM,MODEL,UNIQUEID,Carrier);

			// The full parameter string is logged only in debug mode. Otherwise a generic line is
			// logged.
			if(IsWelvodexDebugMode)
			{
				// Developer specific debug logging
				Logger.LogUi(LogLevel.DEBUG, "ContactSupport data:" + support_parms_verbose);
			}
			else
			{
				// User specific debug logging
				Logger.LogUi(LogLevel.DEBUG, "SettingsPanel:ContactSupport Contacting support");
			}
			// The joined string is Base64-encoded from its UTF-8 bytes. It is escaped again when
			// appended, because Base64 output can contain '+', '/' and '='.
			byte[] encodedDataAsBytes = System.Text.Encoding.UTF8.GetBytes(support_parms_verbose);
			string returnValue = System.Convert.ToBase64String(encodedDataAsBytes);

			Application.OpenURL("http://support.game.example/?data=" + WWW.EscapeURL(returnValue));
		}
		else
		{
			// Developer specific debug logging
			Logger.LogUi(LogLevel.ERROR, "SettingsPanel:ContactSupport get parms Failed");
		}
	}

    /// <summary>
    /// A null or empty URL opens a fixed forum address instead.
    /// </summary>
    public void OpenSupport(string supportUrl)
    {
        if (string.IsNullOrEmpty(supportUrl))
            Application.OpenURL("http://forums.game.example");
        else
            Application.OpenURL(supportUrl);
    }

    /// <summary>
    /// Shows either the sign-in button or the achievements and leaderboards buttons, never both at
    /// once. ShowUI polls this every 0.6 seconds, so a sign-in finished in the popup shows up while
    /// the panel is open.
    /// </summary>
    public void UpdateSocialButtonStates()
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            _signInBtnAndroid.gameObject.SetActive(false);
            _viewAchievementsBtnAndroid.gameObject.SetActive(true);
            _viewLeaderboardsBtnAndroid.gameObject.SetActive(true);
        }
        else
        {
            _viewAchievementsBtnAndroid.gameObject.SetActive(false);
            _viewLeaderboardsBtnAndroid.gameObject.SetActive(false);
            _signInBtnAndroid.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only opens the sign-in popup. A successful sign-in reaches this panel through the periodic
    /// UpdateSocialButtonStates calls.
    /// </summary>
    void SignInToGoogle(GameObject go)
    {
        GameObject googleAuthDialog=_stateManager.InstantiateUI("GoogleAuthPopup");
        _stateManager.ShowUI(googleAuthDialog);
    }

	public void InitUI(params object[] args)
	{
        // Looks up the camera controller by the "CameraController" key and casts it. ShowUI and
        // the zoom handler need this reference.
        _panZoom = (PanZoom)_stateManager.SceneComponents["CameraController"];
		
		ISettlementService settlementService = (ISettlementService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.SETTLEMENT_SERVICE);
		
		_accountName.text = string.Format(L10NUtils.Localize("settings_account"), settlementService.GetKingdomName());

		DeleteLegacyKeys();

		string thisKey = GetNameKey();
		// Stored flag 1 disables the button. No flag with a server count above 0 disables it and
		// writes the flag. A stored 0, or no flag with a count of 0, leaves the button enabled.
		if(PlayerPrefs.HasKey(thisKey) && PlayerPrefs.GetInt(thisKey) == 1)
		{
			// Must have changed their name once
			_changeNameBtn.GetComponent<UIImageButton>().enabled = false;
		}
		else if(!PlayerPrefs.HasKey(thisKey) && (_mediator as SettingsPanelMediator).GetTimesNameChanged() > 0)
		{
			// Someone could have changed their name before this PlayerPref existed, so we need to make sure
			// that it gets stored for this user
			_changeNameBtn.GetComponent<UIImageButton>().enabled = false;
			PlayerPrefs.SetInt(thisKey, 1);
			PlayerPrefs.Save();
		}

		// The language row is shown only when the game config enables language selection.
		_languageGO.SetActive(ClientSingleton.Instance.GameConfig.ShowLanguageSelect);
	}

	/// <summary>
	/// Needs InitUI to have run, because it reads _panZoom. With no stored gold flag, the checkbox
	/// is shown checked.
	/// </summary>
	public void ShowUI(OnAnimationCompleted callback)
	{
		// Refresh settings
		_sliderSound.sliderValue = _audioManager.SoundEffectsSourceManager.Volume;
		
		_sliderMusic.sliderValue = _audioManager.MusicSourceManager.Volume;
		
		_sliderZoom.sliderValue = _panZoom.ZoomSensitivity;
	

		_gold.GetCheckbox().isChecked = PlayerPrefs.HasKey(GetGoldConfirmKey())? (PlayerPrefs.GetInt(GetGoldConfirmKey()) == 1):true;

		// Clearing the value first makes WaitForTotalSpendCallback wait for the answer to this
		// request, not for a value left from an earlier opening.
		if(_mediator != null)
		{
			((SettingsPanelMediator)_mediator).lifeTimeSpend = null;
			((SettingsPanelMediator)_mediator).RequestLifeTimeSpendDollars();
		}

        // Cancelling first keeps repeated ShowUI calls from stacking several polling schedules.
        CancelInvoke("UpdateSocialButtonStates");
        InvokeRepeating("UpdateSocialButtonStates", 0, 0.6f);
	}

	public void HideUI(OnAnimationCompleted callback)
	{
        // Only the social-button polling stops here. The 0.2 second CheckSetting repeat started in
        // Awake keeps running.
        CancelInvoke("UpdateSocialButtonStates");
    }
	
}
