using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Utility.CrossPlatform;
using Belvevik.RoboPuppy;
using Servers;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests
{
	/// <summary>
	/// Runs the client's coroutines (RequestMaker's requests) on the engine stand-in's player loop, as 001's
	/// CrossPlatformCoroutineStarter does.
	/// </summary>
	public class LoopCoroutines : MonoBehaviour, ICoroutineStarter
	{
		public new void StartCoroutine(IEnumerator routine) { base.StartCoroutine(routine); }
		public void AddTiming(string name) { }
	}

	/// <summary>The clock the client reads (ServerSync's schedule), moved on by the tests; parses the servers' times.</summary>
	public class NetClock : IDateTimeFactory
	{
		public DateTime Now;
		public CustomDateTime Parse(string s) { return new CustomDateTime(DateTime.Parse(s, CultureInfo.InvariantCulture)); }
		public CustomDateTime UtcNow { get { return new CustomDateTime(Now); } }
		public string LocalizedTimestamp(CustomDateTime time) { return UtcTimestamp(time); }
		public string UtcTimestamp(CustomDateTime time) { return new DateTime(time.Ticks).ToString("s"); }
	}

	/// <summary>
	/// The server stand-in on free loopback ports and a KotrContext of its own, set up the way 001 does it
	/// (SetupPlatform, SetupGame, a coroutine starter on the player loop), signed in through the accounts
	/// server (new account, master session, instance account, instance session) with the static model and
	/// the player's state loaded. KotrContext is one per process: the context found before is put back on
	/// Dispose, so the other tests keep theirs.
	/// </summary>
	public class NetworkFixture : IDisposable
	{
		static readonly FieldInfo Instance = typeof(KotrContext).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
		readonly KotrContext _saved;
		readonly GameObject _starter = new GameObject("network");

		public readonly StubServers Servers = StubServers.Start();
		readonly NetClock _clock = new NetClock { Now = DateTime.UtcNow };
		public readonly KotrContext Context;
		public readonly AccountsService Accounts;
		public UserAccount Account { get { return Accounts.GetUserAccount(); } }
		public string UserId { get { return Account.InstanceAccountId; } }
		public const string Rival = "rival";

		public NetworkFixture()
		{
			_saved = (KotrContext)Instance.GetValue(null);
			Instance.SetValue(null, null);
			Context = KotrContext.Instance;
			Context.DateTimeFactory = _clock;
			Context.CoroutineStarter = _starter.AddComponent<LoopCoroutines>();
			Context.ClientVersion = "test";
			Context.PlatformApiKey = "key";
			Context.SetupPlatform(Servers.AccountsUrl, Servers.PaymentsUrl, Servers.ServicesUrl);
			Context.SetupGame(Servers.GameUrl, Servers.ChatAddress);
			Accounts = (AccountsService)Context.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);

			Account.SetGenericCredentialsForMobile("device-1", 1, "Northwind", "test", "unit", 0, "secret",
				UserAccount.ClientPlatform.DesktopBrowser, UserAccount.LoginSources.game_center);
			Await<ResponseEvent>("CREATE_MOBILE_ACCOUNT_RESPONSE", Accounts.CreateNewAccount);
			Await<ResponseEvent>("CREATE_MOBILE_MASTER_SESSION_RESPONSE", Accounts.CreateMasterSessionEx);
			Await<ResponseEvent>("GET_INSTANCE_ACCOUNT_RESPONSE", Accounts.GetInstanceAccountsFromMasterId);
			Await<ResponseEvent>("CREATE_INSTANCE_SESSION_RESPONSE", Accounts.CreateInstanceSession);
			Servers.State.PlayerById(Rival, true);
			Await<ResponseEvent>("STATIC_SYNC_RESPONSE", () => Context.Dispatch(new StaticSyncEvent()));
			Sync();
		}

		/// <summary>Dispatches the event (or runs the call) and runs frames until the response event arrives.</summary>
		public T Await<T>(string responseType, Action send) where T : Event
		{
			Event seen = null;
			RoboEventHandler handler = evt => { if (seen == null) seen = evt; };
			Context.MapHandler(responseType, handler);
			try
			{
				send();
				Assert.True(EngineLoop.RunUntil(() => seen != null, 10f), "no " + responseType);
			}
			finally
			{
				Context.UnmapHandler(responseType, handler);
			}
			return Assert.IsAssignableFrom<T>(seen);
		}

		public T Await<T>(string responseType, Event request) where T : Event
		{
			return Await<T>(responseType, () => Context.Dispatch(request));
		}

		/// <summary>A forced sync as SyncCommand schedules it: due a second later, sent by ServerSync.Update; done
		/// when the reply's kingdom has replaced the model's.</summary>
		public void Sync()
		{
			object before = Kingdom();
			Context.Dispatch(new SyncEvent(true));
			_clock.Now = _clock.Now.AddSeconds(2);
			Context.ServerSync.Update();
			Assert.True(EngineLoop.RunUntil(() => Kingdom() != before, 10f), "no sync");
		}

		object Kingdom()
		{
			try { return Context.Model.Kingdom; } catch (InvalidOperationException) { return null; }
		}

		/// <summary>Runs frames until the callback has been given a value.</summary>
		public T Wait<T>(Func<T> value) where T : class
		{
			Assert.True(EngineLoop.RunUntil(() => value() != null, 10f));
			return value();
		}

		public void Dispose()
		{
			Servers.Stop();
			UnityEngine.Object.DestroyImmediate(_starter);
			Instance.SetValue(null, _saved);
			if (_saved != null) DigitThread.SetCoroutineStarter(_saved.CoroutineStarter);
		}
	}
}
