// Stand-in for the Google Play Games sign-in plug-in (GooglePlayGames.PlayGamesPlatform): nobody ever signs
// in; the user never cancels a sign-in; no Google API client exists.
using System;
using StandIns;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static readonly PlayGamesPlatform s_instance = new PlayGamesPlatform();

		readonly ILocalUser user = new SignedOutUser();

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance { get { return s_instance; } }

		/// <summary>Makes Play Games the engine's social platform (UnityEngine.Social.Active).</summary>
		public static PlayGamesPlatform Activate()
		{
			UnityEngine.Social.Active = s_instance;
			return s_instance;
		}

		public ILocalUser localUser { get { return user; } }

		public bool IsAuthenticated() { return false; }

		public bool DidUserCancelLastSigninAttempt() { return false; }

		public string GetUserId() { return ""; }

		public string GetUserDisplayName() { return ""; }

		/// <summary>Handle of the native Google API client: none.</summary>
		public IntPtr GetAPIClient() { return IntPtr.Zero; }

		public void SignOut() { }

		public void ShowAchievementsUI() { }

		public void ShowLeaderboardUI() { }
	}
}
