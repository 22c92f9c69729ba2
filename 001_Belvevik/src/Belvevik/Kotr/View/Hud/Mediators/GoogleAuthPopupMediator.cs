/*
 * Signs the local user into Google Play, fetches a Google Plus token, loads it into the dummy
 * account and requests a master session. Session and link results arrive as account events and
 * decide what the popup does next: close, offer linking, report the account as already used, or
 * show an error. Sign-in, session creation and linking each keep their own retry counter. While a
 * token waits on user interaction, PeriodicUpdate polls for the returned intent and reruns the
 * token step. The "DontTryGoogleAuth" preference marks a cancelled sign-in.
 */
using System;

using UnityEngine;
using UnityEngine.SocialPlatforms;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.View.Mediators;

using Belvevik.Lumberjack;

namespace Belvevik.Kotr.View.Hud.Mediators
{
	public class GoogleAuthPopupMediator : BaseMediator
	{
		//--------------------------------------------------------------------------
		//	CONSTANTS
		//--------------------------------------------------------------------------
		private const int MAX_RETRY_ATTEMPTS = 2;

		//--------------------------------------------------------------------------
		//	PRIVATE INSTANCE VARIABLES
		//--------------------------------------------------------------------------
		private GoogleAuthPopup _ui;
		private bool _userInteractionRequired;
		private int _socialAuthRetryAttempts		 	= 0;
		private int _createMasterSessionRetryAttempts 	= 0;
		private int _linkAccountsRetryAttempts 			= 0;
		/// <summary>
		/// Credentials from the last token step, reused for link retries and by TriggerLinkAccount;
		/// password holds the token.
		/// </summary>
		private string username;
		private string password;
		private string source;
		
		public GoogleAuthPopupMediator(GoogleAuthPopup ui)
		{
			_ui = ui;
			RegisterEvents();
			// Clears any earlier cancel flag and the dummy account before sign-in starts.
			PlayerPrefs.SetInt ("DontTryGoogleAuth", 0);
			PlayerPrefs.Save ();
			(AccountsService as AccountsService).GetDummyAccount ().ResetAccountData ();
			Social.localUser.Authenticate(ProcessSocialAuthentication);
		}

		public override void RegisterEvents ()
		{
			base.RegisterEvents ();
			// Removing before adding keeps one subscription per handler even if RegisterEvents
			// runs again.
			Events.Accounts.OnMasterSessionExRequestCompleted -= HandleOnMasterSessionExRequestCompleted;
			Events.Accounts.OnMasterSessionExRequestCompleted += HandleOnMasterSessionExRequestCompleted;

			Events.Accounts.OnAddAuthenticationToMasterIdCompleted -= HandleOnAddAuthenticationToMasterIdCompleted;
			Events.Accounts.OnAddAuthenticationToMasterIdCompleted += HandleOnAddAuthenticationToMasterIdCompleted;
		}

		public override void PeriodicUpdate ()
		{
			// Runs only while a token waits on user action; after the intent returns, the token
			// step repeats and reads the retried token.
			if (_userInteractionRequired && CrossComs.CheckIfAuthCodeIntentReturned ()) 
			{
				HandleSocialAuthenticationSuccess ();
			}
		}
		//--------------------------------------------------------------------------
		//	EVENT HANDLERS
		//--------------------------------------------------------------------------		
		private void HandleOnAddAuthenticationToMasterIdCompleted (bool success , int code , string msg)
		{
			if (success) 
			{
				TriggerScoreUpdate ();
				_ui.Close ();
			} 
			else 
			{
				// Failed links retry with the stored credentials until the cap, then show the
				// error mode.
				if(_linkAccountsRetryAttempts < MAX_RETRY_ATTEMPTS) 
				{
					_linkAccountsRetryAttempts++;
					(AccountsService as AccountsService).LinkAccount(username,password,source);
				}
				else
				{
					_ui.SetDisplayMode(GoogleAuthPopup.DisplayMode.ErrorOccured);
				}
			}
		}

		public override void OnDestroy ()
		{
			// Returns the accounts service to local-account updates, undoing the DummyAccount mode
			// set when a token is found.
			Events.Accounts.OnMasterSessionExRequestCompleted -= HandleOnMasterSessionExRequestCompleted;
			Events.Accounts.OnAddAuthenticationToMasterIdCompleted -= HandleOnAddAuthenticationToMasterIdCompleted;
			(AccountsService as AccountsService).SetUpdateBehaviour (Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.LocalAccount);
		}
		
		private void HandleOnMasterSessionExRequestCompleted(bool success , int code , string msg)
		{
			AccountsService accountsService = AccountsService as AccountsService;

			if (success) 
			{
				// A session is accepted only when the user account's MasterId equals the dummy
				// account's; a different id shows AccountAlreadyUsed.
				if(accountsService.GetUserAccount().MasterId == accountsService.GetDummyAccount().MasterId)
				{
					_ui.Close();
				}
				else
				{
					_ui.SetDisplayMode(GoogleAuthPopup.DisplayMode.AccountAlreadyUsed);
				}
			}
			else 
			{
				// Code 12 is not retried and switches to LinkAccount mode; other failures recreate
				// the session up to the cap.
				if(code == 12) 
				{
					_ui.SetDisplayMode(GoogleAuthPopup.DisplayMode.LinkAccount);
				}
				else
				{
					if(_createMasterSessionRetryAttempts < MAX_RETRY_ATTEMPTS) 
					{
						_createMasterSessionRetryAttempts++;
						accountsService.CreateMasterSessionEx();
					}
					else
					{
						_ui.SetDisplayMode(GoogleAuthPopup.DisplayMode.ErrorOccured);
					}
				}
			}
		}
		
		private void ProcessSocialAuthentication(bool success)
		{
			// A cancel sets the flag to 1, which blocks the retry branch, so the popup closes
			// unless this call succeeded.
			if (((GooglePlayGames.PlayGamesPlatform)Social.Active).DidUserCancelLastSigninAttempt()) {
				PlayerPrefs.SetInt ("DontTryGoogleAuth", 1);
				PlayerPrefs.Save();
			} else {
				//google play auth failed but could be for many reasons, so retries are capped at 2 attempts
			}

			// Success also needs an authenticated local user whose name is not "lerpz" in any
			// letter case.
			if (success && Social.localUser.authenticated && !Social.localUser.userName.ToLower().Equals("lerpz"))
			{
				PlayerPrefs.SetInt ("DontTryGoogleAuth", 0);
				PlayerPrefs.Save ();
				HandleSocialAuthenticationSuccess ();
			} 
			else if(_socialAuthRetryAttempts < MAX_RETRY_ATTEMPTS && PlayerPrefs.GetInt("DontTryGoogleAuth", 0) != 1) 
			{
				_socialAuthRetryAttempts++;
				Social.localUser.Authenticate (ProcessSocialAuthentication);//retry called twice
			} 
			else
			{
				_ui.Close ();
			}
		}

		private void HandleSocialAuthenticationSuccess()
		{
			username	= Social.localUser.id;
			source 		= UserAccount.LoginSources.google_plus.ToString ();

			// The first pass asks for the token with the user name and the Play Games API client;
			// after an interaction intent it reads the retried token.
			password = _userInteractionRequired ? CrossComs.GetRetriedToken () : CrossComs.GetAndroidGooglePlusToken(Social.localUser.userName, ((GooglePlayGames.PlayGamesPlatform)Social.Active).GetAPIClient(), false);
			bool passwordRetrieved = !string.IsNullOrEmpty (password);
			if (!passwordRetrieved) {
				// With no token, the code either waits for the intent, or closes when the intent
				// has come back and still gave no token, or shows the error mode when no user
				// interaction can help.
				if(CrossComs.CheckIfUserInteractionRequired())
				{
					_userInteractionRequired = true;
				}
				else
				{
					_userInteractionRequired = false;
					_ui.SetDisplayMode(GoogleAuthPopup.DisplayMode.ErrorOccured);
				}
				// Once the intent has returned and there is still no token, the popup closes
				// instead of waiting again.
				if(CrossComs.CheckIfUserInteractionRequired() && CrossComs.CheckIfAuthCodeIntentReturned())
				{
					//resolution intent returned - failed to resolve - fail login
					_ui.Close ();
				}
			}
			if ( passwordRetrieved) 
			{
				AccountsService accountsService = AccountsService as AccountsService;

				// DummyAccount mode is set before the credentials are written; the session result
				// comes back through HandleOnMasterSessionExRequestCompleted.
				accountsService.SetUpdateBehaviour (Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.DummyAccount);
				accountsService.GetDummyAccount().SetGooglePlusCredentials (
													Social.localUser.id,
													0,
													Social.localUser.userName,
													GetChannelAquisitionPartnerName(),
													GetPublishChannelName(),
													GetChannelAquisitionPartnerID(),
					 								password,
													GetClientPlatformIDForDigitPlatformAPI()
			   				);

				accountsService.CreateMasterSessionEx ();
			} 
		}

		private void TriggerScoreUpdate()
		{
			LeaderboardsService.GetUserRankings ();
		}

		public void SignOutOfGoogle()
		{
			((GooglePlayGames.PlayGamesPlatform)Social.Active).SignOut ();
		}
		
		private void LinkAccount(string username, string password, string source)
		{
			(AccountsService as AccountsService).LinkAccount(username,password,source);
		}

		public void TriggerLinkAccount()
		{
			LinkAccount (username, password, source);
		}
		/// <summary>
		/// Clears the user account, not the dummy one, and returns updates to local-account mode.
		/// </summary>
		public void ResetAccount()
		{
			(AccountsService as AccountsService).GetUserAccount().ResetAccountData();
			(AccountsService as AccountsService).SetUpdateBehaviour (Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.LocalAccount);
		}
		
		public void ResetDummyAccount()
		{
			(AccountsService as AccountsService).GetDummyAccount().ResetAccountData();
		}

		protected string GetChannelAquisitionPartnerName()
		{
			return "privetor";
		}
		
		protected int GetChannelAquisitionPartnerID()
		{
			return 10;
		}
		
		protected UserAccount.ClientPlatform GetClientPlatformIDForDigitPlatformAPI()
		{
			// Android gives GooglePlay and iPhone gives iOS; any other platform, such as a desktop
			// player, gives DesktopBrowser.
			switch (Application.platform)
			{
			case RuntimePlatform.IPhonePlayer:
				return UserAccount.ClientPlatform.iOS;
				
			case RuntimePlatform.Android:
				return UserAccount.ClientPlatform.GooglePlay;
				
			default:
				return UserAccount.ClientPlatform.DesktopBrowser;
			}
		}

		protected string GetPublishChannelName()
		{
			// Returns the runtime platform name, for example "Android".
			return Application.platform.ToString();
		}
		
		
	}
}
