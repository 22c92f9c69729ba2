// Stand-in for the game's servers (game server, accounts, platform services, payments, endpoints URL and
// chat), all on 127.0.0.1, one port each. Run: dotnet run --project stubs/Servers -- [game accounts services
// payments endpoints chat]; tests call StubServers.Start(...) in-process (port 0 picks a free port).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Servers
{
	/// <summary>One request as a handler sees it: the path's segments, query, body and the calling player.</summary>
	public class Req
	{
		public string[] Segs;
		public Dictionary<string, string> Query = new Dictionary<string, string>();
		public string Body = "";
		public string Session;
		public JsonNode Json { get { return _json ??= Body.TrimStart().StartsWith("{") || Body.TrimStart().StartsWith("[") ? JsonNode.Parse(Body) : new JsonObject(); } }
		JsonNode _json;
		public Dictionary<string, string> Form { get { return _form ??= Parse(Body); } }
		Dictionary<string, string> _form;

		public static Dictionary<string, string> Parse(string encoded)
		{
			var d = new Dictionary<string, string>();
			var nv = HttpUtility.ParseQueryString(encoded ?? "");
			foreach (string k in nv.AllKeys) if (k != null) d[k] = nv[k];
			return d;
		}
	}

	/// <summary>A path pattern ("v1/sessions/*/instances", * matches one segment) and its answer.</summary>
	public class Route
	{
		public string[] Pattern;
		public Func<Req, object> Handler;
		public Route(string pattern, Func<Req, object> handler) { Pattern = pattern.Split('/'); Handler = handler; }
		public bool Matches(string[] segs)
		{
			if (segs.Length != Pattern.Length) return false;
			for (int i = 0; i < segs.Length; i++) if (Pattern[i] != "*" && Pattern[i] != segs[i]) return false;
			return true;
		}
	}

	/// <summary>A handler's answer that is sent as plain text rather than JSON.</summary>
	public class Text { public string Value; public Text(string v) { Value = v; } }

	public class StubServers
	{
		public static readonly int[] DefaultPorts = { 18380, 18381, 18382, 18383, 18384, 18385 };

		public int GamePort, AccountsPort, ServicesPort, PaymentsPort, EndpointsPort, ChatPort;
		public State State = new State();
		HttpListener _listener;
		Dictionary<int, List<Route>> _routes;
		Chat _chat;
		CancellationTokenSource _stop = new CancellationTokenSource();

		public string GameUrl { get { return "http://127.0.0.1:" + GamePort + "/"; } }
		public string AccountsUrl { get { return "http://127.0.0.1:" + AccountsPort + "/"; } }
		public string ServicesUrl { get { return "http://127.0.0.1:" + ServicesPort + "/"; } }
		public string PaymentsUrl { get { return "http://127.0.0.1:" + PaymentsPort; } }
		public string EndpointsUrl { get { return "http://127.0.0.1:" + EndpointsPort; } }
		public string ChatAddress { get { return "127.0.0.1:" + ChatPort; } }

		/// <summary>Starts every server; a port of 0 takes a free loopback port.</summary>
		public static StubServers Start(int game = 0, int accounts = 0, int services = 0, int payments = 0, int endpoints = 0, int chat = 0)
		{
			var s = new StubServers
			{
				GamePort = Free(game), AccountsPort = Free(accounts), ServicesPort = Free(services),
				PaymentsPort = Free(payments), EndpointsPort = Free(endpoints), ChatPort = Free(chat)
			};
			s._chat = new Chat(s._stop.Token);
			s._routes = new Dictionary<int, List<Route>>
			{
				{ s.GamePort, GameServer.Routes(s.State) },
				{ s.AccountsPort, Platform.AccountsRoutes(s.State) },
				{ s.ServicesPort, Platform.ServicesRoutes(s.State) },
				{ s.PaymentsPort, Platform.PaymentsRoutes(s.State) },
				{ s.EndpointsPort, new List<Route> { new Route("*", r => s.Endpoints()),
					// The CDN: no asset bundles, and the build version file names the version asked about.
					new Route("assets/assetManifest.json", r => new JsonObject()),
					new Route("assets/*", r => new Text(r.Query.GetValueOrDefault("version", ""))) } },
			};
			s._listener = new HttpListener();
			foreach (int port in new[] { s.GamePort, s.AccountsPort, s.ServicesPort, s.PaymentsPort, s.EndpointsPort, s.ChatPort })
				s._listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			s._listener.Start();
			Task.Run(s.Loop);
			return s;
		}

		public void Stop()
		{
			_stop.Cancel();
			try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { }
		}

		static int Free(int port)
		{
			if (port != 0) return port;
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int p = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return p;
		}

		/// <summary>What EndpointManager reads from endpoints_url + "/" + build version.</summary>
		JsonObject Endpoints()
		{
			return new JsonObject
			{
				["game"] = GameUrl, ["accounts"] = AccountsUrl, ["payments"] = PaymentsUrl,
				["assets"] = EndpointsUrl + "/assets/", ["chat"] = ChatAddress, ["services"] = ServicesUrl
			};
		}

		async Task Loop()
		{
			while (!_stop.IsCancellationRequested)
			{
				HttpListenerContext ctx;
				try { ctx = await _listener.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Serve(ctx));
			}
		}

		async Task Serve(HttpListenerContext ctx)
		{
			if (ctx.Request.LocalEndPoint.Port == ChatPort)
			{
				await _chat.Accept(ctx);
				return;
			}
			int status = 200;
			string text;
			try
			{
				var req = new Req
				{
					Segs = ctx.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries),
					Query = Req.Parse(ctx.Request.Url.Query.TrimStart('?')),
					Session = ctx.Request.Headers["X-AUTH-SESSION-ID"],
				};
				using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) req.Body = reader.ReadToEnd();
				Route route = _routes[ctx.Request.LocalEndPoint.Port].FirstOrDefault(r => r.Matches(req.Segs));
				object answer;
				if (route == null) { status = 404; answer = State.Error(404, "not_found", "no such path"); }
				else lock (State) answer = route.Handler(req);
				text = answer is Text t ? t.Value : ((JsonNode)answer).ToJsonString();
				ctx.Response.ContentType = answer is Text ? "text/plain" : "application/json";
			}
			catch (Exception e)
			{
				status = 500;
				text = State.Error(500, "server", e.Message).ToJsonString();
			}
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentLength64 = bytes.Length;
			try { await ctx.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length); ctx.Response.Close(); }
			catch (Exception) { }
		}

		public static void Main(string[] args)
		{
			int[] p = DefaultPorts.Select((d, i) => i < args.Length ? int.Parse(args[i]) : d).ToArray();
			var s = Start(p[0], p[1], p[2], p[3], p[4], p[5]);
			Console.WriteLine("game " + s.GameUrl + "  accounts " + s.AccountsUrl + "  services " + s.ServicesUrl);
			Console.WriteLine("payments " + s.PaymentsUrl + "  endpoints " + s.EndpointsUrl + "/<build>  chat ws://" + s.ChatAddress);
			Console.WriteLine("Press Ctrl+C to stop.");
			var done = new ManualResetEventSlim();
			Console.CancelKeyPress += (o, e) => { e.Cancel = true; done.Set(); };
			done.Wait();
			s.Stop();
		}
	}
}
