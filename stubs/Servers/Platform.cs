// Stand-in for the platform servers: accounts (AccountsService's commands), platform services
// (LeaderboardsService: leaderboards, user rankings, tournaments) and payments (PaymentGatewayService: store
// items, receipts, total spend). Failures answer in the body's "code", as the client asks with X-Suppress-Codes;
// payments refuses every receipt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Servers
{
	public static class Platform
	{
		const int InstanceId = 1;

		static JsonObject Code(int code, string msg = null)
		{
			var o = new JsonObject { ["code"] = code };
			if (msg != null) o["msg"] = msg;
			return o;
		}

		static JsonObject With(JsonObject o, string field, JsonNode value) { o[field] = value; return o; }

		static JsonObject InstanceAccount(Account a)
		{
			return new JsonObject { ["account_id"] = a.AccountId, ["instance_id"] = a.InstanceId, ["name"] = a.Name };
		}

		public static List<Route> AccountsRoutes(State s)
		{
			Func<string, Account> byMaster = id => s.Accounts.FirstOrDefault(a => a.MasterId == id);
			Func<string, Account> bySession = sid => sid != null && s.MasterSessions.TryGetValue(sid, out string m) ? byMaster(m) : null;
			return new List<Route>
			{
				// sign-in: a known name with its password opens a master session
				new Route("v1/sessions", r =>
				{
					Account a = s.Accounts.FirstOrDefault(x => x.Username == r.Form.GetValueOrDefault("username"));
					if (a == null) return Code(12, "User Not Found");
					if (a.Password != r.Form.GetValueOrDefault("password")) return Code(11, "Invalid password");
					string sid = s.NewId("ms");
					s.MasterSessions[sid] = a.MasterId;
					return With(With(Code(200), "session_id", sid), "master_id", a.MasterId);
				}),
				new Route("v1/sessions/*", r => bySession(r.Segs[2]) is Account a
					? With(Code(200), "account", new JsonObject { ["master_id"] = a.MasterId }) : Code(16, "Invalid Session ID")),
				new Route("v1/sessions/*/instances", r =>
				{
					Account a = bySession(r.Segs[2]);
					if (a == null) return Code(16, "Invalid Session ID");
					if (a.AccountId != r.Form.GetValueOrDefault("account_id")) return Code(15, "Invalid Account ID");
					string gsid = s.NewId("gs");
					s.GameSessions[gsid] = a.AccountId;
					return With(Code(200), "instance_session_id", gsid);
				}),
				new Route("v1/sessions/*/instances/*", r => bySession(r.Segs[2]) != null ? Code(200) : Code(16, "Invalid Session ID")),
				// a new master account with its instance account; names are unique
				new Route("v1/accounts", r =>
				{
					string user = r.Form.GetValueOrDefault("extra_username") ?? "";
					if (user != "" && s.Accounts.Any(x => x.Username == user)) return Code(10, "Duplicate Account");
					string name = r.Form.GetValueOrDefault("name");
					if (string.IsNullOrEmpty(name)) name = "Kingdom " + (s.Accounts.Count + 1);
					if (s.Accounts.Any(x => x.Name == name)) return Code(18, "Account name already in use");
					var a = new Account
					{
						MasterId = s.NewId("m"), Username = user, Password = r.Form.GetValueOrDefault("password"), AccountId = s.NewId("u"), Name = name,
						InstanceId = int.TryParse(r.Form.GetValueOrDefault("instance_id"), out int i) && i > 0 ? i : InstanceId
					};
					s.Accounts.Add(a);
					return With(With(Code(200), "master_id", a.MasterId), "instance_account", InstanceAccount(a));
				}),
				new Route("v1/accounts/*/instance_accounts", r => bySession(r.Query.GetValueOrDefault("session_id")) is Account a && a.MasterId == r.Segs[2]
					? With(Code(200), "accounts", new JsonArray(InstanceAccount(a))) : Code(16, "Invalid Session ID")),
				// another login (name and password) for the master account
				new Route("v1/accounts/*/auth", r =>
				{
					Account a = byMaster(r.Segs[2]);
					if (a == null || bySession(r.Form.GetValueOrDefault("session_id")) != a) return Code(16, "Invalid Session ID");
					if (s.Accounts.Any(x => x != a && x.Username == r.Form.GetValueOrDefault("username"))) return Code(10, "Duplicate Account");
					a.Username = r.Form.GetValueOrDefault("username");
					a.Password = r.Form.GetValueOrDefault("password");
					return Code(200);
				}),
				// name change of the instance account, which is also the kingdom's name
				new Route("v1/accounts/*/instance_accounts/*", r =>
				{
					Account a = byMaster(r.Segs[2]);
					if (a == null || a.AccountId != r.Segs[4] || bySession(r.Form.GetValueOrDefault("session_id")) != a) return Code(16, "Invalid Session ID");
					string name = r.Form.GetValueOrDefault("name");
					if (s.Accounts.Any(x => x != a && x.Name == name)) return Code(18, "Account name already in use");
					a.Name = name;
					JsonObject p = s.PlayerById(a.AccountId);
					if (p != null) { p["kingdom"]["name"] = name; p["kingdom"]["name_change_cnt"] = (int)p["kingdom"]["name_change_cnt"] + 1; }
					return With(Code(200), "instance_account", InstanceAccount(a));
				}),
			};
		}

		/// <summary>Players (or alliances) ranked by kingdom xp, the same order for every board.</summary>
		static List<JsonObject> Rows(State s, string type)
		{
			IEnumerable<(string id, int score)> scores = type == "alliance"
				? s.Alliances.Select(a => (a.Key, a.Value["members"].AsArray().Sum(m => s.PlayerById((string)m) is JsonObject p ? (int)p["kingdom"]["xp"] : 0)))
				: s.Players.Values.Select(p => (State.Id(p), (int)p["kingdom"]["xp"]));
			return scores.OrderByDescending(x => x.score).Select((x, i) => new JsonObject { ["id"] = x.id, ["position"] = i + 1, ["delta"] = 0, ["score"] = x.score }).ToList();
		}

		public static List<Route> ServicesRoutes(State s)
		{
			return new List<Route>
			{
				// The product the client polls for maintenance: status 1 is open.
				new Route("v1/products/*", r => new JsonObject { ["product"] = new JsonObject { ["code"] = "kotr", ["default_instance_id"] = 1,
					["name"] = "kotr", ["product_id"] = int.Parse(r.Segs[2]), ["status"] = 1, ["message"] = "" } }),
				new Route("v1/leaderboards/kotr/leaderboards/*", r =>
				{
					string type = r.Query.GetValueOrDefault("type") ?? "player";
					var boards = r.Segs[4].Split(',').Select(name => (JsonNode)new JsonObject
					{
						["name"] = name, ["cooldown"] = 0, ["remaining"] = 0, ["entries"] = new JsonArray(Rows(s, type).ToArray())
					});
					return With(With(Code(200), "type", type), "leaderboard", new JsonArray(boards.ToArray()));
				}),
				new Route("v1/leaderboards/kotr/*/*", r =>
				{
					string type = r.Segs[3];
					var ids = r.Segs[4].Split(',');
					var boards = (r.Query.GetValueOrDefault("leaderboards") ?? "power").Split(',').Select(name => (JsonNode)new JsonObject
					{
						["name"] = name, ["entries"] = new JsonArray(Rows(s, type).Where(x => ids.Contains((string)x["id"])).ToArray())
					});
					return With(With(Code(200), "type", type), "ranking", new JsonArray(boards.ToArray()));
				}),
				// the tournaments the state holds (none unless a test adds one), ranked like the player leaderboards:
				// the list, the given users' rankings in one, and a page of its results
				new Route("v1/tournaments/kotr/*/*", r => r.Query.ContainsKey("include_past")
					? With(Code(200), "tournaments", new JsonObject(s.Tournaments.Select(t => KeyValuePair.Create(t.Key, t.Value.DeepClone()))))
					: With(Code(200), "ranking", new JsonArray(s.Tournaments.ContainsKey(r.Segs[3])
						? Rows(s, "player").Where(x => r.Segs[4].Split(',').Contains((string)x["id"])).ToArray() : new JsonNode[0]))),
				new Route("v1/tournaments/kotr/*/*/*", r => s.Tournaments.TryGetValue(r.Segs[5], out JsonObject t)
					? With(Code(200), "tournament", new JsonObject { ["config"] = t.DeepClone(), ["results"] = new JsonArray(Rows(s, "player")
						.Skip(int.Parse(r.Query.GetValueOrDefault("start") ?? "0")).Take(int.Parse(r.Query.GetValueOrDefault("count") ?? "50")).ToArray()) })
					: Code(14, "no such tournament")),
			};
		}

		public static List<Route> PaymentsRoutes(State s)
		{
			return new List<Route>
			{
				new Route("v1/stores/*/items", r => With(Code(200), "items", new JsonArray(new JsonObject
				{
					["currency"] = r.Query.GetValueOrDefault("currency"), ["item_price_id"] = 1, ["name"] = "100 Gold", ["price"] = 0.99,
					["status"] = 1, ["store_id"] = r.Segs[2], ["virtual_good_quantity"] = 100, ["virtual_name"] = "premium_currency", ["external_id"] = "gold_100"
				}))),
				new Route("v1/privetor/*/receipt", r => Code(402, "receipt refused")),
				new Route("v1/accounts/*/orders/total_usd", r => s.Accounts.Any(a => a.MasterId == r.Segs[2])
					? With(Code(200), "total_usd", 0.0) : Code(15, "Invalid Account ID")),
			};
		}
	}
}
