// Stand-in for the engine's social API (UnityEngine.Social and UnityEngine.SocialPlatforms), which the
// sign-in plug-ins plug into: nobody is ever signed in; an Authenticate call answers false on the engine
// loop's thread during the next frame.
using System;
using StandIns;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}
}

namespace StandIns
{
	/// <summary>A local user who is never signed in (sign-in answers false a frame later).</summary>
	internal sealed class SignedOutUser : ILocalUser
	{
		public string userName { get { return ""; } }
		public string id { get { return ""; } }
		public bool authenticated { get { return false; } }

		public void Authenticate(Action<bool> callback)
		{
			PluginLoop.EnsurePump();
			PluginLoop.Post(() => { if (callback != null) callback(false); });
		}
	}

	/// <summary>The platform that is active until a sign-in plug-in activates itself.</summary>
	internal sealed class NoSocialPlatform : ISocialPlatform
	{
		readonly ILocalUser user = new SignedOutUser();
		public ILocalUser localUser { get { return user; } }
		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI() { }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform s_active = new NoSocialPlatform();

		public static ISocialPlatform Active { get { return s_active; } set { s_active = value ?? new NoSocialPlatform(); } }

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }

		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}
