/*
 * Shared setup for the Kotr tests. KotrSetup.Context prepares the process-wide KotrContext on its
 * first read with a settable clock, held coroutines and a fake chat, and later reads return that
 * context untouched. The remaining types stand in for the context's time source, coroutine runner
 * and chat service. KotrReplyProbe feeds reply bodies straight into a game command's response
 * handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using Belvevik.Gripeclient.Api;
using Belvevik.Gripeclient.Model;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Utility.CrossPlatform;
using Belvevik.RoboPuppy;

namespace Belvevik.Tests
{
	/// <summary>
	/// KotrContext is one per process and SetupGame/SetupChat take effect once, so every Kotr test
	/// shares this setup (game server on a closed loopback port: nothing here sends a request).
	/// </summary>
	static class KotrSetup
	{
		/// <summary>
		/// Tests move time by assigning Clock.Now; the context reads it through UtcNow.
		/// </summary>
		public static readonly KotrClock Clock = new KotrClock();
		public static readonly KotrFakeChat Chat = new KotrFakeChat();
		static bool _done;

		public static KotrContext Context
		{
			get
			{
				KotrContext ctx = KotrContext.Instance;
				// _done limits this to the first read; the ServerSync and chat checks skip any
				// setup the context already has.
				if (!_done)
				{
					_done = true;
					ctx.DateTimeFactory = Clock;
					if (ctx.ServerSync == null)
					{
						// Routines are only collected in Started and never run.
						ctx.CoroutineStarter = new KotrHeldCoroutines();
						ctx.ClientVersion = "test";
						ctx.SetupGame("http://127.0.0.1:9/", "127.0.0.1:9");
					}
					// Server time equal to the local clock, so server and local times coincide.
					ctx.ServerSync.SetServerTime(Clock.UtcNow);
					if (ctx.Services.GetService(KotrContext.ServiceType.CHAT_SERVICE) == null)
					{
						ctx.SetupChat(Chat);
					}
				}
				return ctx;
			}
		}

		/// <summary>A player-state reply as the game server sends it (Data/kotr_sync.json).</summary>
		public static JsonNode SyncJson([CallerFilePath] string here = "")
		{
			// CallerFilePath fills here with the calling source file's compile-time path, so the
			// file is read from the Data folder beside the test sources.
			return new JsonNode(File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "Data", "kotr_sync.json")));
		}

		/// <summary>Collects the events of the given types dispatched on the context.</summary>
		public static List<Event> Record(params string[] types)
		{
			var seen = new List<Event>();
			foreach (string type in types)
			{
				// Every given type appends to the same list.
				Context.MapHandler(type, evt => seen.Add(evt));
			}
			return seen;
		}
	}

	class KotrClock : IDateTimeFactory
	{
		public DateTime Now = new DateTime(2020, 1, 1, 12, 0, 0, DateTimeKind.Utc);

		public CustomDateTime Parse(string s)
		{
			// AssumeUniversal reads a string with no zone as UTC, and AdjustToUniversal converts
			// one with an offset to UTC, so the result is UTC either way.
			return new CustomDateTime(DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal));
		}

		public CustomDateTime UtcNow { get { return new CustomDateTime(Now); } }
		public string LocalizedTimestamp(CustomDateTime time) { return UtcTimestamp(time); }
		/// <summary>
		/// The "s" format gives the sortable yyyy-MM-ddTHH:mm:ss form; the localized timestamp uses
		/// the same text.
		/// </summary>
		public string UtcTimestamp(CustomDateTime time) { return new DateTime(time.Ticks).ToString("s"); }
	}

	class KotrHeldCoroutines : ICoroutineStarter
	{
		public readonly List<IEnumerator> Started = new List<IEnumerator>();
		public void StartCoroutine(IEnumerator routine) { Started.Add(routine); }
		public void AddTiming(string name) { }
	}

	class KotrFakeChat : IChatService
	{
		public int Connects;
		public bool IsReconnecting { get { return false; } }
		public long ServerTimeDeltaTicks { get { return 0; } }
		public string PrivateMessageChannelString { get { return ""; } }
		public int NumClientChannelsConnected { get { return 0; } }
		/// <summary>
		/// Only the count of Connect calls is kept; IsConnected stays false.
		/// </summary>
		public void Connect(string hostname, int port, string username) { Connects++; }
		public void Disconnect() { }
		public bool IsConnected() { return false; }
		public bool Pump() { return true; }
		public void LeaveChannel(string name) { }
		public ChannelBase GetBroadcastChannel() { return null; }
		public ChannelBase GetChannel(string name) { return null; }
		public void ConnectToChannel(string name) { }
	}

	/// <summary>A game command whose reply is handed in directly instead of over HTTP.</summary>
	class KotrReplyProbe : BaseNetCommand
	{
		public readonly List<bool> Replies = new List<bool>();

		public KotrReplyProbe() : base(new BaseNetContext(null, "http://127.0.0.1:9/", "test")) { }

		public void Reply(string body, string transportError = null)
		{
			// Passes an empty header set; GetResponseEvent below records whether the reply was
			// judged to carry errors.
			ResponseHandler(body, new Dictionary<string, string>(), transportError);
		}

		public override string GetPath() { return "probe"; }
		public override string GetRequestBody(Event evt) { return "{}"; }

		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
		{
			// One entry per handled reply; returning null hands back no response event.
			Replies.Add(hasErrors);
			return null;
		}
	}
}
