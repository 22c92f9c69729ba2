/*
 * Signs the local user in to the platform's social service and saves the result in PlayerPrefs
 * and, when available, in iCloudManager storage. OnICloudInit marks cloud storage as available and
 * starts the sign-in. LoginPlatformSocial hides the login dialog before authenticating, and
 * ProcessGameCenterAuthentication saves the user's id and name on success. Declining hides this
 * object, sets an in-memory flag read by IsOkToShowLocalSociaLoginPrompt, and saves a preference
 * flag.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialAutoLogin : MonoBehaviour
{
	public GameObject _GameCenterLoginButton;

	public GameObject _GameCenterHideButton;

	public GameObject _GameCenterWindow;

	/// <summary>
	/// Set only by the cloud init callbacks; while false, a successful sign-in is saved to
	/// PlayerPrefs alone.
	/// </summary>
	private bool _iCloudAvailable;

	private bool _declinedLocalSocialLogin;

	private void Awake()
	{
	}

	public void LoginPlatformSocial()
	{
		this.ShowHideDialog(false);
		// Authentication finishes later through the callback, so the dialog is already hidden
		// whether sign-in succeeds or fails.
		UnityEngine.Social.localUser.Authenticate(new Action<bool>(this.ProcessGameCenterAuthentication));
	}

	public void ProcessGameCenterAuthentication(bool success)
	{
		if (success)
		{
			PlayerPrefs.SetInt("KotR-UsedLocalSocialBefore", 1);
			PlayerPrefs.SetString("KotR-LocalSocialID", ((IUserProfile)UnityEngine.Social.localUser).id);
			PlayerPrefs.SetString("KotR-LocalSocialUserName", ((IUserProfile)UnityEngine.Social.localUser).userName);
			// Save writes the three keys to disk now instead of waiting for the application to
			// quit.
			PlayerPrefs.Save();
			if (this._iCloudAvailable)
			{
				iCloudManager.instance.setString("KotR-UsedLocalSocialBefore", "1");
				iCloudManager.instance.setString("KotR-LocalSocialID", ((IUserProfile)UnityEngine.Social.localUser).id);
				iCloudManager.instance.setString("KotR-LocalSocialUserName", ((IUserProfile)UnityEngine.Social.localUser).userName);
			}
			UnityEngine.Debug.Log("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX logged in");
		}
		else
		{
			UnityEngine.Debug.Log("::::::::::::::::::::::::::::::: Failed to authenticate");
		}
	}

	private bool IsIOSGame()
	{
		return true;
	}

	private void ShowHideDialog(bool show)
	{
		this._GameCenterLoginButton.SetActive(show);
		this._GameCenterHideButton.SetActive(show);
		this._GameCenterWindow.SetActive(show);
	}

	public void DeclineUseOfLocalSocialLogin()
	{
		UnityEngine.Debug.Log("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX Decline Local");
		// This flag lasts only as long as this instance; the saved preference is what persists
		// across runs.
		this._declinedLocalSocialLogin = true;
		base.gameObject.SetActive(false);
		PlayerPrefs.SetInt("KotR-HideStartupGameCenterButton", 1);
		PlayerPrefs.Save();
	}

	public bool IsOkToShowLocalSociaLoginPrompt()
	{
		UnityEngine.Debug.Log("- check " + this._declinedLocalSocialLogin);
		return !this._declinedLocalSocialLogin;
	}

	private void OnICloudInit()
	{
		this._iCloudAvailable = true;
		this.LoginPlatformSocial();
	}

	private void OnICloudInitFailed()
	{
		this._iCloudAvailable = false;
		IOSNative.showMessage("iCloud", "Initialization Failed!");
	}
}
