/*
 * Works out login credentials for a mobile player at startup. Start activates the Google Play
 * Games platform and asks Unity's Social API to authenticate. ProcessSocialAuthentication, a
 * 20-second timeout and a half-second poll share flags that all end with _SocialAuthenticateDone
 * set. On iPhone or Android only, Update waits for that flag and then runs
 * RetrieveAppLoginCredentials once. That method may fill _accountInfo with social-account
 * credentials plus any token found, or with device-based credentials and a hashed password.
 * Callers poll IsAccountDectectionCompleted before reading AccountInfo.
 */
using System;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using GooglePlayGames;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Lumberjack;

public class CloudAccountDetection : MonoBehaviour {
    const string _webMessageTargetGOName = "_Management";
    const string _webMessageTargetMethodName = "UserMasterSessionId";
    private string _googleToken;
    bool _iCloudAvailable;
    bool _CloudHasAccountData;
    bool _iCloudStuffDone;
    bool _SocialAuthenticateDone;
    bool _SocialAuthenticateSuccess;
    bool _AccountDetectionDone;
    bool _AccountDetectionInProgress;

    /// <summary>
    /// Filled in place by RetrieveAppLoginCredentials; AccountInfo returns this same instance.
    /// </summary>
    Belvevik.Kotr.Model.Platform.UserAccount _accountInfo = new UserAccount();
    /// <summary>
    /// SelDuMer is mixed into every device-password hash, so changing it changes every derived
    /// password.
    /// </summary>
    readonly string SelDuMer = "SALT_PLACEHOLDER";


	private void Start()
	{
		Logger.LogUi(LogLevel.DEBUG, "Doing Cloud Account Detection");
		
        IsExistingAccount = false;
        _googleToken = null;
		_AccountDetectionInProgress = false;	
		_AccountDetectionDone = false;
        _SocialAuthenticateDone = false;
        _SocialAuthenticateSuccess = false;
      
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
		// Authentication completes asynchronously, and ProcessSocialAuthentication receives the
		// result.
		Social.localUser.Authenticate(ProcessSocialAuthentication); 
    }


	public UserAccount AccountInfo
	{
		get 
		{ 
			return _accountInfo;
		}	
	}

	public bool IsExistingAccount {get; private set;}

	public bool IsAccountDectectionCompleted
	{
		get
		{
			return _AccountDetectionDone;
		}
	}

	public void Update () {
		if(!_AccountDetectionDone && !_AccountDetectionInProgress)
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
			{
	    		// In-progress mirrors the authentication-done flag, so detection starts on the
	    		// first frame after authentication ends. Because the flag is never cleared,
	    		// detection runs only once.
	    		_AccountDetectionInProgress = _SocialAuthenticateDone;
				if(_AccountDetectionInProgress)
				{
					RetrieveAppLoginCredentials();
				}
			}
		}
	}

	private void RetrieveAppLoginCredentials() {

        Debug.Log("++++++++++++++ Do Cloud AccountDetection... ++++++++++++++");


        // When the cloud flag or the saved PlayerPrefs key is present, no credentials are written
        // here and _accountInfo is left as constructed.
        if (_CloudHasAccountData) {
            Debug.Log("++++++++++++++ _iCloudHasAccountData ++++++++++++++");
        }
        else if(PlayerPrefs.HasKey("KotR-pp-HasLoginData")) {
			
            Debug.Log ("XXXXXXXXXXXXXXXXXX has playerpref account data XXXXXXXXXXXXXXXXXX");

        }
        else {
			bool registerTupperfield2User = false;
			Debug.Log ("XXXXXXXXXXXXXXXXXX _SocialAuthenticateSuccess:" + _SocialAuthenticateSuccess);
			Debug.Log ("XXXXXXXXXXXXXXXXXX Social.localUser.authenticated:" + Social.localUser.authenticated);
			Debug.Log ("XXXXXXXXXXXXXXXXXX Social.localUser.userName:" + Social.localUser.userName.ToLower());
			// Social credentials are used only when the callback reported success and the local
			// user is still authenticated. The lower-cased user name is compared against one
			// hard-coded name; a match falls through to device credentials instead.
			if(_SocialAuthenticateSuccess && Social.localUser.authenticated)
			{
				if(!Social.localUser.userName.ToLower().Equals("lerpz")){
					Debug.Log ("XXXXXXXXXXXXXXXXXX Creating new account info using Social id XXXXXXXXXXXXXXXXXX");
					string token = _googleToken;
					_accountInfo.SetGooglePlusCredentials (Social.localUser.id, 0, Social.localUser.userName, GetChannelAquisitionPartnerName(),
						GetPublishChannelName(), GetChannelAquisitionPartnerID(), token, GetClientPlatformIDForDigitPlatformAPI());
				}
				else
				{
					Logger.LogUi(LogLevel.DEBUG, "XXXXXXXXXXXXXXXXXX lerpz was authenticated XXXXXXXXXXXXXXXXXX");	
					registerTupperfield2User = true;
				}
			}
			else
			{
				Logger.LogUi(LogLevel.DEBUG, "XXXXXXXXXXXXXXXXXX NO localUser socially authenticated XXXXXXXXXXXXXXXXXX");	
				registerTupperfield2User = true;
			}
			if(registerTupperfield2User)
			{
				Debug.Log ("XXXXXXXXXXXXXXXXXX Creating new account info unique unity ID XXXXXXXXXXXXXXXXXX");
				// Device credentials use SystemInfo.deviceUniqueIdentifier as the login id and,
				// hashed, as the password, so the same device yields the same pair each time.
				_accountInfo.SetGenericCredentialsForMobile(SystemInfo.deviceUniqueIdentifier, 0, 
					string.Empty, GetChannelAquisitionPartnerName(), GetPublishChannelName(), GetChannelAquisitionPartnerID(),
					CreateEncriptedPass(SystemInfo.deviceUniqueIdentifier), GetClientPlatformIDForDigitPlatformAPI(),
					UserAccount.LoginSources.android);
			}
		}
		// Set on every path, including those that write nothing, which stops Update from starting
		// detection again.
		_AccountDetectionDone = true;
	}


	public void ProcessSocialAuthentication(bool success)
	{
        // Clearing the token first means a token from an earlier attempt is not reused.
        _googleToken = null;
		Logger.LogUi(success ? LogLevel.DEBUG : LogLevel.WARN, "CloudAccountDetection::ProcessSocialAuthentication Result:" + success );	
		// There are three outcomes. Success with an authenticated user finishes at once. Success
		// without one starts the timeout and the poll. Failure finishes with success recorded as
		// false.
		if (success && Social.localUser.authenticated)
		{
			LogUserDetails();
			_SocialAuthenticateSuccess = success;
			_SocialAuthenticateDone = true;
		}
		else if(success)
		{
			Logger.LogUi(LogLevel.DEBUG, "CloudAccountDetection::ProcessSocialAuthentication Social localUser IS NOT authenticated" );	
			StartCoroutine(SocialTimeout());
			StartCoroutine("WaitForAuthenticated");
		}
		else
		{
			_SocialAuthenticateSuccess = false;
			_SocialAuthenticateDone = true;
		}
	}

	private void LogUserDetails ()
	{
		string users_googlePlusDisplayName = Social.localUser.userName;
		string users_googlePlusSocialName  = Social.localUser.userName;
		
		Logger.LogUi(LogLevel.DEBUG, "CloudAccountDetection::LogUserDetails Social localUser IS authenticated as: " + users_googlePlusDisplayName );	
		// The second name comes from the Play Games display name. A token is requested for each
		// distinct name that is not the hard-coded one, using an exact-case comparison here,
		// unlike the lower-cased one in RetrieveAppLoginCredentials.
		users_googlePlusSocialName = ((PlayGamesPlatform)Social.Active).GetUserDisplayName();
		Logger.LogUi(LogLevel.DEBUG, "CloudAccountDetection::LogUserDetails Social Display Name: " + users_googlePlusSocialName );		
		Logger.LogUi(LogLevel.DEBUG, "CloudAccountDetection::LogUserDetails Social UserID: " + ((PlayGamesPlatform)Social.Active).GetUserId() );	
		if(!"Lerpz".Equals(users_googlePlusDisplayName)){
			TestToken(users_googlePlusDisplayName);
		}
		if(!"Lerpz".Equals(users_googlePlusSocialName) && users_googlePlusSocialName != users_googlePlusDisplayName )
		{
			TestToken(users_googlePlusSocialName);
		}
	}
	
	private void TestToken(string userName)
	{
		if(!String.IsNullOrEmpty(userName) )
		{
			Logger.LogUi(LogLevel.DEBUG, "CloudAccountDetection::TestToken userName: " + userName );	
			string returnedToken = CrossComs.GetAndroidGooglePlusToken(userName, ((PlayGamesPlatform)Social.Active).GetAPIClient(), false);
			if(!String.IsNullOrEmpty(returnedToken)){
				// Only a non-empty token is kept. When both names are tried, the later success
				// wins, and a failed request never erases an earlier token.
				_googleToken = returnedToken;
				Logger.LogUi(LogLevel.DEBUG, "CloudAccountDetection::TestToken token received" );	
			}
			else
			{
				Logger.LogUi(LogLevel.DEBUG, "CloudAccountDetection::TestToken token is null");	
			}
		}
	}

    IEnumerator SocialTimeout()
    {
        yield return new WaitForSeconds(20.0f);
        // After 20 seconds the wait ends as a failure unless success was already recorded.
        // WaitForAuthenticated then sees the done flag and stops without marking success.
        if (!_SocialAuthenticateSuccess)
        {
            _SocialAuthenticateDone = true;
        }
    }

	IEnumerator WaitForAuthenticated()
	{
		// Checks every 0.5 seconds until the user is authenticated or the timeout has ended the
		// wait.
		while (!Social.localUser.authenticated && !_SocialAuthenticateDone)
        {
            yield return new WaitForSeconds((float)0.5);
		}
		// Marks success only when the timeout has not already finished authentication, so the two
		// coroutines never both record a result.
		if (!_SocialAuthenticateDone)
        {
			LogUserDetails();
			_SocialAuthenticateSuccess = true;
			_SocialAuthenticateDone = true;
		}
		yield break;
	}


	
	/// <summary>
	/// Android maps to GooglePlay, iPhone to iOS, and any other runtime to Unkown.
	/// </summary>
	private UserAccount.ClientPlatform GetClientPlatformIDForDigitPlatformAPI()
	{
		switch (Application.platform) 
		{
		case RuntimePlatform.Android:
			return UserAccount.ClientPlatform.GooglePlay;
		case RuntimePlatform.IPhonePlayer:
			return UserAccount.ClientPlatform.iOS;
		default:
			return UserAccount.ClientPlatform.Unkown;
		}
	}

	private string GetChannelAquisitionPartnerName()
	{
		return "privetor";
	}

	private int GetChannelAquisitionPartnerID()
	{
        return 10;
	}

	private string GetPublishChannelName()
	{
		// Uses the runtime platform's enum name; for example, RuntimePlatform.Android gives
		// "Android".
		return Application.platform.ToString();
	}

	private string CreateEncriptedPass(string input)
	{
                // Hashes the UTF-8 bytes of input, then SelDuMer, then the ComputeLeSel digits, in
                // that order. Any change to the order changes every derived password.
                byte[] data = Encoding.UTF8.GetBytes(input + SelDuMer + ComputeLeSel());
                var crypt = new SHA1CryptoServiceProvider();
                // SHA-1 yields 20 bytes. BitConverter writes them as upper-case hex pairs joined
                // by dashes, and removing the dashes leaves a 40-character string.
                return BitConverter.ToString(((HashAlgorithm)crypt).ComputeHash(data)).Replace("-", String.Empty);
	}

    private string ComputeLeSel()
    {
        // Both numbers are constants, so the returned digit string is the same on every call.
        int x = 150;
        int y = 8100 + 1080;
        return x.ToString() + y.ToString();
    }
}
