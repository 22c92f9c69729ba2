// Stand-in for the game's servers: the state they hold (accounts, sessions, each player's kingdom, battles,
// alliances, held tiles) and the helpers the handlers share.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Servers
{
	public class Account { public string MasterId, Username, Password, AccountId, Name; public int InstanceId; }

	public class State
	{
		static readonly string Dir = Path.GetDirectoryName(typeof(State).Assembly.Location);
		public static readonly JsonNode StaticModel = JsonNode.Parse(File.ReadAllText(Path.Combine(Dir, "static_model.json")));
		static readonly string KingdomJson = File.ReadAllText(Path.Combine(Dir, "kingdom.json"));

		public List<Account> Accounts = new List<Account>();
		public Dictionary<string, string> MasterSessions = new Dictionary<string, string>();   // session -> master id
		public Dictionary<string, string> GameSessions = new Dictionary<string, string>();     // instance session -> account id
		public Dictionary<string, JsonObject> Players = new Dictionary<string, JsonObject>();  // account id -> player state
		public List<JsonObject> Battles = new List<JsonObject>();
		public Dictionary<string, JsonObject> Alliances = new Dictionary<string, JsonObject>();
		public Dictionary<string, JsonObject> HeldTiles = new Dictionary<string, JsonObject>(); // "x:y" -> {user_id, squad_id, shrine}
		public Dictionary<string, JsonObject> MapTiles = new Dictionary<string, JsonObject>(); // "x:y" -> live grid tile (resource, conquerable)
		public Dictionary<string, JsonObject> Tournaments = new Dictionary<string, JsonObject>(); // config id -> config (schedule, name, source, desc)
		int _next = 1;

		public string NewId(string prefix) { return prefix + (_next++); }

		public static string Now { get { return Time(DateTime.UtcNow); } }
		public static string Time(DateTime t) { return t.ToString("yyyy-MM-ddTHH:mm:ss.fff"); }

		public static JsonObject Error(int code, string type, string msg)
		{
			return new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["code"] = code, ["type"] = type, ["msg"] = msg }) };
		}

		public static JsonObject Ok(JsonNode handlerResponse = null)
		{
			return handlerResponse == null ? new JsonObject() : new JsonObject { ["handler_response"] = handlerResponse };
		}

		/// <summary>The caller's player: its session's account, or the session id itself when no account issued it.
		/// A new player starts from kingdom.json with its own id, name and a free map position.</summary>
		public JsonObject Player(Req r)
		{
			string id = r.Session == null ? "guest" : GameSessions.TryGetValue(r.Session, out string acc) ? acc : r.Session;
			return PlayerById(id, true);
		}

		public JsonObject PlayerById(string id, bool create = false)
		{
			if (Players.TryGetValue(id ?? "", out JsonObject p) || !create) return p;
			p = JsonNode.Parse(KingdomJson).AsObject();
			JsonObject k = p["kingdom"].AsObject();
			k["_id"] = id;
			Account a = Accounts.FirstOrDefault(x => x.AccountId == id);
			if (a != null) k["name"] = a.Name;
			k["location"] = new JsonObject { ["x"] = 5 + 3 * Players.Count, ["y"] = 5 };
			p["pve_targets"]["user_id"] = id;
			p["notifications"] = new JsonArray();
			p["scout_reports"] = new JsonArray();
			p["battle_results"] = new JsonArray();
			Players[id] = p;
			return p;
		}

		public static string Id(JsonObject player) { return (string)player["kingdom"]["_id"]; }

		/// <summary>The commander with this id in the player's military, or null.</summary>
		public static JsonObject Commander(JsonObject player, int id)
		{
			return player["military"]["commanders"].AsArray().Select(c => c.AsObject()).FirstOrDefault(c => (int)c["id"] == id);
		}

		public static JsonObject NotFound(string what) { return Error(404, "not_found", "unknown " + what); }

		public static List<int> Ints(JsonNode arr) { return arr.AsArray().Select(n => (int)n).ToList(); }

		public static string PathEnd(JsonNode path)
		{
			JsonNode last = path["points"].AsArray().LastOrDefault();
			return last == null ? null : (int)last["x"] + ":" + (int)last["y"];
		}
	}
}
