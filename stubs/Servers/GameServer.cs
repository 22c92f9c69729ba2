// Stand-in for the game server: each path a BaseNetCommand of 004 posts to (BaseUrl + GetPath()) answers in
// the shape its GetResponseEvent reads, built from the request and the caller's player state. Battle outcomes
// and production are not rebuilt; what it keeps is the bookkeeping a request names, with the numbers the static
// model holds: a task's duration and costs, a finished task's upgrade or troops, a harvest, a queue slot's gold,
// a wall's repair and troops, a market trade, a claimed reward, a commander's level and army breakdown. A
// settlement reply also carries the parts of the player's state it changed. A request naming a district,
// commander, task, unit, offer or user the player does not have answers an "errors" array.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Servers
{
	public static class GameServer
	{
		public static List<Route> Routes(State s)
		{
			Func<string, Func<Req, JsonObject, object>, Route> R = (path, h) => new Route(path, r => h(r, s.Player(r)));
			return new List<Route>
			{
				// sync
				R("get_player_state", (r, p) => PlayerState(p)),
				new Route("static_model", r => new JsonObject { ["static_model"] = State.StaticModel.DeepClone() }),
				new Route("static_buffs", r => new Text("id,type,target,value,source,start,end\n")),
				// kingdom set-up
				R("create_kingdom", (r, p) => Set(p["kingdom"], "name", r.Json["kingdom_name"])),
				R("set_kingdom_race", (r, p) => State.StaticModel["race_specs"][(string)r.Json["race_id"]] == null ? State.NotFound("race") : Set(p["kingdom"], "race_spec", r.Json["race_id"])),
				R("set_kingdom_gender", (r, p) => Set(p["kingdom"], "gender_id", r.Json["gender_id"])),
				R("update_sigil", (r, p) => Set(p["kingdom"], "sigil", r.Json["sigil"])),
				R("skip_tutorial", (r, p) => Set(p["kingdom"], "tutorial_stage", int.MaxValue)), // every step done (the client's MAX_TUTORIAL_SERVER_STATE)
				// settlement
				R("harvest_district", (r, p) => Changed(Harvest(r, p), p, "districts", "resources")),
				R("modify_workers", (r, p) => Changed(ModifyWorkers(r, p), p, "districts", "resources")),
				R("repair_district", (r, p) => Changed(RepairDistrict(r, p), p, "districts")),
				R("repair_wall", (r, p) => Changed(p["military"]["walls"][(string)r.Json["district_id"] ?? ""] is JsonObject w ? Set(w, "online", true) : State.NotFound("wall"), p, "military")),
				R("start_task", (r, p) => Changed(StartTask(s, r, p), p, "pending_tasks", "resources")),
				R("speedup_task", (r, p) => Changed(CompleteTask(r, p), p, "pending_tasks", "districts", "military")),
				R("awk_task", (r, p) => Changed(CompleteTask(r, p), p, "pending_tasks", "districts", "military")),
				R("unlock_queue_slot", (r, p) => Changed(UnlockQueueSlot(r, p), p, "kingdom", "resources")),
				// military and commanders
				R("update_squad", (r, p) => Changed(UpdateSquad(r, p), p, "military")),
				R("update_defenses", (r, p) => Changed(UpdateDefenses(r, p), p, "military")),
				R("disband_troops", Disband),
				R("heal_army", (r, p) => Changed(WithCommander(p, r, StartHealing), p, "military")),
				R("speedup_healing", (r, p) => Changed(Heal(r, p), p, "military")),
				R("unlock_commander", (r, p) => Changed(UnlockCommander(r, p), p, "military")),
				R("activate_commander", (r, p) => Changed(Activate(r, p), p, "military")),
				R("deactivate_commander", (r, p) => Changed(Deactivate(r, p), p, "military")),
				R("set_army_name", (r, p) => WithCommander(p, r, c => c["army"]["name"] = (string)r.Json["name"])),
				R("buy_commander_exp", (r, p) => Changed(WithCommander(p, r, c => c["exp"] = (int)c["level_up_cost"]["next_level_xp"]), p, "military")),
				R("recall_commander", (r, p) => Changed(WithCommander(p, r, c => { c["state"] = 0; c["deployment_data"] = null; }), p, "military")),
				R("commander_breakdown", (r, p) => CommanderInfo(s, r)),
				// world map and info
				R("get_static_grid", (r, p) => StaticGrid(r)),
				R("get_grid", (r, p) => Grid(s, r)),
				R("get_public_paths", (r, p) => new JsonObject { ["paths"] = new JsonArray(s.Battles.Select(PublicPath).ToArray()) }),
				R("relocate_kingdom_position", Relocate),
				R("kingdom_info", (r, p) => ById(r, id => KingdomInfo(s.PlayerById(id)))),
				R("alliance/list", (r, p) => ById(r, id => s.Alliances.TryGetValue(id, out JsonObject a) ? a.DeepClone() : null)),
				R("shrine", (r, p) => ById(r, id => new JsonObject { ["user_id"] = Holder(s, id, true), ["stype"] = 0, ["location"] = Point(id) })),
				R("resource_tile", (r, p) => ById(r, id => new JsonObject { ["level"] = 1, ["rtype"] = 0, ["count"] = 0, ["collectable_amount"] = 0, ["production_start_time"] = null })),
				R("alliance", (r, p) => CreateAlliance(s, r, p)),
				R("alliance/*/join", (r, p) => Alliance(s, r.Segs[1], a => a["pending_members"].AsArray().Add(State.Id(p)))),
				R("alliance/accept/*", (r, p) => Alliance(s, (string)p["kingdom"]["alliance"], a => Accept(s, a, r.Segs[2]))),
				R("alliance/reject/*", (r, p) => Alliance(s, (string)p["kingdom"]["alliance"], a => Remove(a["pending_members"], r.Segs[2]))),
				R("alliance/kick/*", (r, p) => Alliance(s, (string)p["kingdom"]["alliance"], a => Leave(s, a, r.Segs[2]))),
				R("alliance/leave", (r, p) => { Alliance(s, (string)p["kingdom"]["alliance"], a => Leave(s, a, State.Id(p))); return new JsonObject { ["alliance_id"] = null }; }),
				// battles, scouting, tiles
				R("create_battle", (r, p) => CreateBattle(s, r, p)),
				R("get_battles", (r, p) => new JsonObject { ["pending_battles"] = PendingBattles(s, p) }),
				R("get_battle_results", (r, p) => Results(p, (int)r.Json["start_index"], (int)r.Json["end_index"])),
				R("mark_battle_results", MarkResults),
				R("initiate_pve_attack", (r, p) => Deploy(p, r, 1)),
				R("initiate_scout", (r, p) => Scout(s, r, p)),
				R("get_scout_reports", (r, p) => new JsonObject { ["reports"] = p["scout_reports"].DeepClone() }),
				R("conquer_resource_tile", (r, p) => Hold(s, r, p, false)),
				R("conquer_shrine_tile", (r, p) => Hold(s, r, p, true)),
				R("recall_stationed_squad", (r, p) => Unhold(s, r, p)),
				// market, rewards, notifications
				R("get_prices", (r, p) => State.Ok(State.StaticModel["market_config"]["prices"].DeepClone())),
				R("buy_silver", (r, p) => Changed(Trade(p, (string)r.Json["resource"], (int)r.Json["amount"], true), p, "resources")),
				R("sell_silver", (r, p) => Changed(Trade(p, (string)r.Json["resource"], (int)r.Json["denomination"], false), p, "resources")),
				R("buy_res", (r, p) => Changed(BuyResources(r, p), p, "resources")),
				R("claim_reward", (r, p) => Changed(ClaimReward(r, p), p, "kingdom", "resources")),
				R("acknowledge_notifications", Acknowledge),
			};
		}

		static readonly string[] ModelParts = { "kingdom", "districts", "resources", "military", "pending_tasks", "pve_targets", "notifications" };

		/// <summary>What ModelParse reads into the model, plus the server time ServerSync takes.</summary>
		static JsonObject PlayerState(JsonObject p)
		{
			var o = new JsonObject { ["server_time"] = State.Now };
			foreach (string part in ModelParts) o[part] = p[part].DeepClone();
			// with the reports of the battles its battle_complete notifications tell of
			var told = p["notifications"].AsArray().Where(n => (string)n["id"] == "battle_complete").Select(n => (string)n["attributes"]["battle_id"]).ToList();
			if (told.Count > 0) o["battle_results"] = new JsonArray(p["battle_results"].AsArray().Where(b => told.Contains((string)b["_id"])).Select(b => b.DeepClone()).ToArray());
			return o;
		}

		/// <summary>A settlement reply carries the parts of the player's state it changed, as the client's
		/// ParseModel reads them (an error reply carries none).</summary>
		static object Changed(object reply, JsonObject p, params string[] parts)
		{
			if (reply is JsonObject o && !o.ContainsKey("errors"))
				foreach (string part in parts) o[part] = p[part].DeepClone();
			return reply;
		}

		static JsonObject Set(JsonNode target, string field, JsonNode value)
		{
			target[field] = value?.DeepClone();
			return State.Ok();
		}

		static JsonObject District(JsonObject p, JsonNode id)
		{
			return id != null && p["districts"][(string)id] is JsonObject d ? d : null;
		}

		static JsonNode Resource(JsonObject p, string name)
		{
			return name == null ? null : p["resources"][name == "timber" ? "wood" : name];
		}

		/// <summary>Adds the amount (takes it when negative) to the player's resource of that name ("timber" is the
		/// wood, "premium" the gold), or to the kingdom's experience for "xp".</summary>
		static void Credit(JsonObject p, string name, int amount)
		{
			JsonNode holder = name == "xp" ? p["kingdom"] : p["resources"];
			string key = name == "timber" ? "wood" : name == "premium" ? "premium_currency" : name;
			holder[key] = (int)holder[key] + amount;
		}

		/// <summary>Each district gives what it holds (item_count) to the resource it makes and is emptied.</summary>
		static object Harvest(Req r, JsonObject p)
		{
			var result = new JsonObject();
			foreach (var kv in r.Json["districts"].AsObject())
			{
				JsonObject d = District(p, kv.Key);
				if (d == null || d["item_count"] == null) return State.NotFound("producer district " + kv.Key);
				result[kv.Key] = new JsonObject { ["harvest_amount"] = (int)(double)d["item_count"] };
				Credit(p, kv.Key.Replace("_PRODUCTION", "").ToLowerInvariant(), (int)(double)d["item_count"]);
				d["item_count"] = 0;
			}
			return State.Ok(result);
		}

		/// <summary>The upgrade is no longer damaged.</summary>
		static object RepairDistrict(Req r, JsonObject p)
		{
			JsonObject d = District(p, r.Json["district_id"]);
			if (d == null) return State.NotFound("district");
			Remove(d["damaged_upgrades"], r.Json["upgrade_id"]?.ToString());
			return new JsonObject { ["district_id"] = (string)r.Json["district_id"], ["upgrade_id"] = r.Json["upgrade_id"]?.ToString() };
		}

		static object ModifyWorkers(Req r, JsonObject p)
		{
			var result = new JsonObject();
			foreach (JsonNode change in r.Json.AsArray())
			{
				JsonObject d = District(p, change["district_id"]);
				if (d == null) return State.NotFound("district " + change["district_id"]);
				result[(string)change["district_id"]] = new JsonObject { ["from"] = (int)d["num_workers"], ["to"] = (int)change["num_workers"] };
				d["num_workers"] = (int)change["num_workers"];
			}
			return State.Ok(result);
		}

		static readonly string[] Stock = { "food", "wood", "stone", "ore", "silver" };

		/// <summary>Queues a task under "queue:task_id" for the item its spec names: each of the amount takes the spec's
		/// time (an equipment's research_time, else its build points at ms_per_build_point) and costs.</summary>
		static object StartTask(State s, Req r, JsonObject p)
		{
			int queue = (int)r.Json["queue_id"], amount = (int)r.Json["amount"];
			JsonNode spec = TaskSpec(p, queue, (int)r.Json["item_id"], (string)r.Json["district_id"]);
			if (spec == null) return State.NotFound("item " + r.Json["item_id"]);
			foreach (string res in Stock) Credit(p, res, -amount * ((int?)spec[res + "_cost"] ?? 0));
			int seconds = (int?)spec["research_time"] ?? (int)(spec["duration"] ?? spec["build_points"]) * (int)State.StaticModel["config"]["ms_per_build_point"] / 1000;
			int taskId = int.Parse(s.NewId(""));
			var task = new JsonObject
			{
				["task_id"] = taskId, ["item_id"] = (int)r.Json["item_id"], ["item_count"] = amount,
				["district_name"] = (string)r.Json["district_id"], ["duration"] = seconds * amount, ["start_time"] = State.Now
			};
			p["pending_tasks"][queue + ":" + taskId] = task;
			return State.Ok(new JsonObject { ["new_task"] = task.DeepClone(), ["queue"] = queue });
		}

		/// <summary>The district's upgrades by name, as the static model holds them.</summary>
		static IEnumerable<KeyValuePair<string, JsonNode>> Upgrades(string district)
		{
			return State.StaticModel["district_specs"][district ?? ""]?["upgrades"]?.AsObject() ?? Enumerable.Empty<KeyValuePair<string, JsonNode>>();
		}

		/// <summary>What a task makes: the district's upgrade (builder queue), the worker (recruiter queue, item 0), or the
		/// race's unit (recruiter) or equipment (researcher) with that id; null if there is none.</summary>
		static JsonNode TaskSpec(JsonObject p, int queue, int item, string district)
		{
			if (queue == 1 && item == 0) return State.StaticModel["worker_spec"];
			JsonNode military = State.StaticModel["race_specs"][(string)p["kingdom"]["race_spec"] ?? ""]?["military"];
			IEnumerable<JsonNode> specs = queue == 3 ? Upgrades(district).Select(u => u.Value) : military?[queue == 1 ? "unit_specs" : "equipment"]?.AsArray();
			return specs?.FirstOrDefault(x => (int)x["id"] == item);
		}

		/// <summary>Speed-up and acknowledge both finish the task and hand it back as completed: a built upgrade joins its
		/// district's completed upgrades, recruited troops the troop pool.</summary>
		static object CompleteTask(Req r, JsonObject p)
		{
			string key = (int)r.Json["queue_id"] + ":" + (int)r.Json["task_id"];
			JsonObject tasks = p["pending_tasks"].AsObject();
			if (!tasks.ContainsKey(key)) return State.NotFound("task " + key);
			JsonNode task = tasks[key];
			tasks.Remove(key);
			int item = (int)task["item_id"], queue = (int)r.Json["queue_id"];
			string upgrade = Upgrades((string)task["district_name"]).FirstOrDefault(u => (int)u.Value["id"] == item).Key;
			if (queue == 3 && upgrade != null && District(p, task["district_name"])?["completed_upgrades"] is JsonArray built && !built.Any(u => (string)u == upgrade))
				built.Add(upgrade);
			if (queue == 1 && item != 0)
			{
				JsonNode troops = p["military"]["troop_pool"][item.ToString()] ??= new JsonObject { ["count"] = 0, ["unlocked"] = true };
				troops["count"] = (int)troops["count"] + (int)task["item_count"];
			}
			return State.Ok(new JsonObject { ["completed_task"] = task, ["queue"] = queue });
		}

		/// <summary>A queue's next slot costs the gold queue_slot_pricing lists for the slots it has.</summary>
		static object UnlockQueueSlot(Req r, JsonObject p)
		{
			string field = (int)r.Json["queue_id"] switch { 1 => "num_recruiters", 2 => "num_researchers", 3 => "num_builders", _ => null };
			JsonArray prices = State.StaticModel["config"]["queue_slot_pricing"].AsArray();
			int slots = field == null ? prices.Count : (int)p["kingdom"][field];
			if (slots >= prices.Count) return State.NotFound("queue slot");
			Credit(p, "premium", -(int)prices[slots]);
			p["kingdom"][field] = slots + 1;
			return State.Ok();
		}

		static object WithCommander(JsonObject p, Req r, Action<JsonObject> change, string idField = "commander_id")
		{
			JsonObject c = State.Commander(p, (int)r.Json[idField]);
			if (c == null) return State.NotFound("commander");
			change(c);
			return State.Ok();
		}

		static object UpdateSquad(Req r, JsonObject p)
		{
			return WithCommander(p, r, c =>
			{
				var troops = new JsonArray();
				foreach (JsonNode t in r.Json["troops"].AsArray())
					troops.Add(new JsonObject { ["unit_id"] = (int)t["unit_id"], ["count"] = (int)t["count"], ["injured_count"] = 0, ["equipment"] = t["equipment"].DeepClone() });
				c["army"]["troops"] = troops;
			}, "squad_id");
		}

		/// <summary>Each district's wall holds the troops deployed on it.</summary>
		static object UpdateDefenses(Req r, JsonObject p)
		{
			foreach (var d in r.Json["deployment_data"].AsObject())
			{
				if (p["military"]["walls"][d.Key] is not JsonObject wall) return State.NotFound("wall " + d.Key);
				wall["troop_count"] = d.Value.AsArray().Sum(t => (int)t["amount"]);
			}
			return State.Ok();
		}

		static object Disband(Req r, JsonObject p)
		{
			JsonNode pool = p["military"]["troop_pool"][r.Json["unit_id"].ToString()];
			if (pool == null) return State.NotFound("unit");
			pool["count"] = Math.Max(0, (int)pool["count"] - (int)r.Json["count"]);
			return State.Ok();
		}

		/// <summary>Healing takes a fixed hour; the commander stays injured until it is done or sped up.</summary>
		static void StartHealing(JsonObject c)
		{
			c["is_healing"] = true;
			c["heal_start_time"] = State.Now;
			c["heal_finish_time"] = State.Time(DateTime.UtcNow.AddHours(1));
		}

		static object Heal(Req r, JsonObject p)
		{
			return WithCommander(p, r, c => { c["is_injured"] = false; c["is_healing"] = false; });
		}

		static object UnlockCommander(Req r, JsonObject p)
		{
			int id = (int)r.Json["commander_id"];
			if (State.Commander(p, id) == null)
			{
				JsonObject c = p["military"]["commanders"][0].DeepClone().AsObject();
				c["id"] = id;
				c["army"] = new JsonObject { ["name"] = "", ["troops"] = new JsonArray() };
				p["military"]["commanders"].AsArray().Add(c);
			}
			return State.Ok(new JsonObject { ["commander_id"] = id });
		}

		static object Activate(Req r, JsonObject p)
		{
			int id = (int)r.Json["commander_id"];
			if (State.Commander(p, id) == null) return Merge(State.NotFound("commander"), id);
			JsonArray roster = (bool)r.Json["defensive"] ? p["military"]["defences"]["commander_roster"].AsArray() : p["military"]["commander_roster"].AsArray();
			// The roster is a row of slots: 0 empty, -1 locked; the commander takes the asked slot if empty, else the first empty one.
			List<int> slots = State.Ints(roster);
			int slot = (int)r.Json["slot_idx"] < slots.Count && slots[(int)r.Json["slot_idx"]] == 0 ? (int)r.Json["slot_idx"] : slots.IndexOf(0);
			if (!slots.Contains(id)) { if (slot >= 0) roster[slot] = id; else roster.Add(id); }
			if ((bool)r.Json["defensive"]) State.Commander(p, id)["state"] = 5;
			return State.Ok(new JsonObject { ["commander_id"] = id });
		}

		/// <summary>The client reads handler_response.commander_id even from an error reply.</summary>
		static JsonObject Merge(JsonObject error, int id)
		{
			error["handler_response"] = new JsonObject { ["commander_id"] = id };
			return error;
		}

		static object Deactivate(Req r, JsonObject p)
		{
			JsonArray roster = (bool)r.Json["defensive"] ? p["military"]["defences"]["commander_roster"].AsArray() : p["military"]["commander_roster"].AsArray();
			foreach (int id in State.Ints(r.Json["commander_ids"]))
			{
				if (State.Commander(p, id) == null) return State.NotFound("commander");
				for (int i = 0; i < roster.Count; i++) if ((int)roster[i] == id) roster[i] = 0;
				if ((bool)r.Json["defensive"]) State.Commander(p, id)["state"] = 0;
			}
			return State.Ok();
		}

		static object CommanderInfo(State s, Req r)
		{
			JsonObject owner = s.PlayerById((string)r.Json["user_id"]);
			JsonObject c = owner == null ? null : State.Commander(owner, (int)r.Json["commander_id"]);
			if (c == null) return State.NotFound("commander");
			JsonNode race = State.StaticModel["race_specs"][(string)owner["kingdom"]["race_spec"]];
			JsonArray troops = c["army"]["troops"].AsArray(), specs = race["military"]["unit_specs"].AsArray();
			int size = troops.Sum(t => (int)t["count"]);
			// Each type's share of the army (types in the order of the client's UnitSpec.UnitType), by its units' specs.
			var breakdown = new JsonObject { ["army_size"] = size };
			string[] types = { "infantry", "ranged", "cavalry", "monster", "hunter" };
			for (int i = 0; i < types.Length; i++)
				breakdown[types[i]] = size == 0 ? 0 : (double)troops.Where(t => (int?)specs.FirstOrDefault(u => (int)u["id"] == (int)t["unit_id"])?["type"] == i).Sum(t => (int)t["count"]) / size;
			// The level is the last one whose required_xp the commander's exp has reached.
			JsonNode level = race["commander_levels"].AsArray().LastOrDefault(l => (int)l["required_xp"] <= (int)c["exp"]);
			return new JsonObject
			{
				["commander_info"] = new JsonObject
				{
					["user_id"] = State.Id(owner), ["commander_id"] = (int)c["id"], ["state"] = (int)c["state"], ["level"] = (int?)level?["id"] ?? 1,
					["deployment_data"] = c["deployment_data"]?.DeepClone(), ["breakdown"] = breakdown
				}
			};
		}

		static int ChunkSize { get { return (int)State.StaticModel["map_data"]["chunk_size"]; } }

		/// <summary>The static layer: one empty (null) tile at each requested chunk's corner.</summary>
		static object StaticGrid(Req r)
		{
			var tiles = new JsonObject();
			foreach (JsonNode c in r.Json.AsArray())
				tiles[(int)c["x"] * ChunkSize + ":" + (int)c["y"] * ChunkSize] = new JsonObject { ["type"] = 7 };
			return new Text(new JsonObject { ["grid"] = new JsonObject { ["tiles"] = tiles } }.ToJsonString());
		}

		/// <summary>The live layer: every kingdom inside the requested chunks, a null tile at empty chunks' corners.</summary>
		static object Grid(State s, Req r)
		{
			var tiles = new JsonObject();
			foreach (JsonNode c in r.Json.AsArray())
			{
				int cx = (int)c["x"], cy = (int)c["y"];
				foreach (JsonObject p in s.Players.Values)
				{
					int x = (int)p["kingdom"]["location"]["x"], y = (int)p["kingdom"]["location"]["y"];
					if (x / ChunkSize == cx && y / ChunkSize == cy)
						tiles[x + ":" + y] = new JsonObject { ["type"] = 1, ["kingdom_tile"] = new JsonObject { ["user_id"] = State.Id(p) } };
				}
				foreach (var t in s.MapTiles.Where(t => (int)Point(t.Key)["x"] / ChunkSize == cx && (int)Point(t.Key)["y"] / ChunkSize == cy))
					tiles[t.Key] = Occupied(s, t.Key, t.Value);
				string corner = cx * ChunkSize + ":" + cy * ChunkSize;
				if (!tiles.ContainsKey(corner)) tiles[corner] = new JsonObject { ["type"] = 7 };
			}
			return new JsonObject
			{
				["server_time"] = State.Now, ["grid"] = new JsonObject { ["tiles"] = tiles },
				["open_regions"] = new JsonArray(new JsonObject { ["x"] = 0, ["y"] = 0 })
			};
		}

		/// <summary>A resource or conquerable tile with its holder (a squad that holds it), as TileOccupier reads it; an entry
		/// with neither tile field goes out as it is.</summary>
		static JsonNode Occupied(State s, string key, JsonObject tile)
		{
			JsonObject t = tile.DeepClone().AsObject();
			JsonObject o = (t["resource_tile"] ?? t["conquerable_tile"])?.AsObject();
			if (o == null) return t;
			s.HeldTiles.TryGetValue(key, out JsonObject h);
			o["user_id"] = (string)h?["user_id"] ?? "";
			o["commander_id"] = h == null ? 0 : (int)h["squad_id"];
			foreach (string f in new[] { "squad_ap", "current_ap", "commander_lvl" }) o[f] ??= 1;
			return t;
		}

		static JsonNode PublicPath(JsonObject b)
		{
			return new JsonObject
			{
				["uid"] = (string)b["_id"], ["attacker"] = (string)b["attacker_id"], ["defender"] = (string)b["defender_id"],
				["path_type"] = 0, ["travel_time"] = (int)b["attacker_travel_duration"], ["travel_start"] = (string)b["created"],
				["travel_path"] = b["attacker_path"].DeepClone(), ["commander_id"] = (int)b["attacking_commanders"][0]
			};
		}

		static object Relocate(Req r, JsonObject p)
		{
			p["kingdom"]["location"] = new JsonObject { ["x"] = (int)r.Json["tile_x"], ["y"] = (int)r.Json["tile_y"] };
			p["kingdom"]["last_moved"] = State.Now;
			return State.Ok();
		}

		/// <summary>Info replies are keyed by the requested ids; an unknown id answers null.</summary>
		static object ById(Req r, Func<string, JsonNode> info)
		{
			var o = new JsonObject();
			foreach (JsonNode id in r.Json["ids"].AsArray()) o[(string)id] = info((string)id);
			return o;
		}

		static JsonNode KingdomInfo(JsonObject p)
		{
			if (p == null) return null;
			JsonNode k = p["kingdom"];
			return new JsonObject
			{
				["position"] = k["location"].DeepClone(), ["kingdom_name"] = (string)k["name"], ["build_rating"] = (int)k["build_rating"],
				["sigil"] = (string)k["sigil"], ["shield_expiry"] = (string)k["shield_expiry"], ["level"] = (int)k["level"],
				["alliance"] = k["alliance"]?.DeepClone(), ["protected"] = (bool)k["protected"],
				["shrines"] = new JsonArray(), ["realm_towers"] = new JsonArray()
			};
		}

		static string Holder(State s, string tile, bool shrine)
		{
			return s.HeldTiles.TryGetValue(tile, out JsonObject h) && (bool)h["shrine"] == shrine ? (string)h["user_id"] : null;
		}

		static JsonNode Point(string id)
		{
			string[] xy = id.Split(':');
			return xy.Length == 2 && int.TryParse(xy[0], out int x) && int.TryParse(xy[1], out int y) ? new JsonObject { ["x"] = x, ["y"] = y } : null;
		}

		static object CreateAlliance(State s, Req r, JsonObject p)
		{
			string id = s.NewId("alliance");
			s.Alliances[id] = new JsonObject
			{
				["name"] = (string)r.Json["alliance_name"], ["sigil"] = null,
				["members"] = new JsonArray(State.Id(p)), ["pending_members"] = new JsonArray(), ["shrines"] = new JsonArray()
			};
			p["kingdom"]["alliance"] = id;
			return new JsonObject { ["alliance_id"] = id };
		}

		static object Alliance(State s, string id, Action<JsonObject> change)
		{
			if (id == null || !s.Alliances.TryGetValue(id, out JsonObject a)) return State.NotFound("alliance");
			change(a);
			return State.Ok();
		}

		static void Remove(JsonNode list, string user)
		{
			foreach (JsonNode n in list.AsArray().Where(n => (string)n == user).ToList()) list.AsArray().Remove(n);
		}

		static void Accept(State s, JsonObject a, string user)
		{
			Remove(a["pending_members"], user);
			a["members"].AsArray().Add(user);
			JsonObject p = s.PlayerById(user);
			if (p != null) p["kingdom"]["alliance"] = s.Alliances.First(kv => kv.Value == a).Key;
		}

		static void Leave(State s, JsonObject a, string user)
		{
			Remove(a["members"], user);
			JsonObject p = s.PlayerById(user);
			if (p != null) p["kingdom"]["alliance"] = null;
		}

		static bool Involves(JsonObject b, JsonObject p)
		{
			return (string)b["attacker_id"] == State.Id(p) || (string)b["defender_id"] == State.Id(p);
		}

		/// <summary>Records a pending battle against the target; it stays pending, as no outcome is computed. The reply
		/// carries the player's pending battles.</summary>
		static object CreateBattle(State s, Req r, JsonObject p)
		{
			if (s.PlayerById((string)r.Json["target_user_id"]) == null) return State.NotFound("target");
			JsonObject c = State.Commander(p, (int)r.Json["commander_id"]);
			if (c == null) return State.NotFound("commander");
			Travel(c, r, 0, (string)r.Json["target_user_id"]);
			s.Battles.Add(new JsonObject
			{
				["_id"] = s.NewId("battle"), ["attacker_id"] = State.Id(p), ["defender_id"] = (string)r.Json["target_user_id"],
				["battle_type"] = 0, ["created"] = State.Now, ["attacker_travel_duration"] = r.Json["path"]["points"].AsArray().Count,
				["defender_warning_delta"] = 0, ["attacking_commanders"] = new JsonArray((int)r.Json["commander_id"]),
				["attacker_path"] = r.Json["path"].DeepClone()
			});
			JsonObject reply = State.Ok();
			reply["pending_battles"] = PendingBattles(s, p);
			return reply;
		}

		static JsonArray PendingBattles(State s, JsonObject p)
		{
			return new JsonArray(s.Battles.Where(b => Involves(b, p)).Select(b => b.DeepClone()).ToArray());
		}

		static object Results(JsonObject p, int start, int end)
		{
			JsonArray all = p["battle_results"].AsArray();
			var slice = all.Skip(Math.Max(0, start)).Take(Math.Max(0, end - start)).Select(n => n.DeepClone()).ToArray();
			return new JsonObject { ["battle_results"] = new JsonArray(slice) };
		}

		static object MarkResults(Req r, JsonObject p)
		{
			foreach (JsonNode mark in r.Json["results"].AsArray())
				foreach (JsonNode res in p["battle_results"].AsArray().Where(x => (string)x["_id"] == (string)mark["result_id"]))
					res["viewed"] = (bool)mark["viewed"];
			return new JsonObject { ["battle_results"] = p["battle_results"].DeepClone() };
		}

		static object Deploy(JsonObject p, Req r, int type)
		{
			return WithCommander(p, r, c => Travel(c, r, type, r.Json["x"] + ":" + r.Json["y"]), "squad_id");
		}

		/// <summary>The commander sets off along the request's path: travelling (a second a tile), with the deployment
		/// data the client's Commander reads.</summary>
		static void Travel(JsonObject c, Req r, int type, string target)
		{
			c["state"] = 1;
			c["deployment_data"] = new JsonObject
			{
				["deployment_type"] = type, ["travel_time"] = r.Json["path"]["points"].AsArray().Count, ["travel_start"] = State.Now,
				["travel_path"] = r.Json["path"].DeepClone(), ["battle_report"] = "", ["recalled"] = false, ["target_data"] = new JsonObject { ["target_id"] = target }
			};
		}

		/// <summary>A report of what the target holds now: its districts, resources and wall levels.</summary>
		static object Scout(State s, Req r, JsonObject p)
		{
			JsonObject target = s.PlayerById((string)r.Json["target_user_id"]);
			if (target == null) return State.NotFound("target");
			JsonNode res = target["resources"];
			var districts = new JsonObject();
			// A report names the keep and the four producers by what they make, as ScoutReportData reads them.
			foreach (var d in target["districts"].AsObject().Where(d => d.Key != "CIVIC"))
				districts[d.Key == "KEEP" ? "keep" : d.Key.Replace("_PRODUCTION", "").ToLowerInvariant()] = new JsonObject
				{
					["resources"] = new JsonObject { ["food"] = (int)res["food"], ["stone"] = (int)res["stone"], ["timber"] = (int)res["wood"], ["ore"] = (int)res["ore"], ["silver"] = (int)res["silver"] },
					["commander"] = null, ["wall_level"] = target["military"]["walls"][d.Key] is JsonNode w ? (int)w["level"] : 0
				};
			var report = new JsonObject
			{
				["target_id"] = State.Id(target), ["districts"] = districts, ["scout_time"] = State.Now,
				["spotted"] = false, ["target_level"] = (int)target["kingdom"]["level"]
			};
			p["scout_reports"].AsArray().Add(report.DeepClone());
			return State.Ok(report);
		}

		/// <summary>The squad holds the tile at its path's end until it is recalled.</summary>
		static object Hold(State s, Req r, JsonObject p, bool shrine)
		{
			if (State.Commander(p, (int)r.Json["squad_id"]) == null) return State.NotFound("commander");
			string tile = State.PathEnd(r.Json["path"]);
			if (tile == null) return State.NotFound("path");
			Travel(State.Commander(p, (int)r.Json["squad_id"]), r, 2, tile);
			// A shrine's squad names the shrine's conquerable tile id (its cid) as the client's CommanderInfo reads it.
			if (shrine) State.Commander(p, (int)r.Json["squad_id"])["deployment_data"]["target_data"]["cid"] = tile;
			s.HeldTiles[tile] = new JsonObject { ["user_id"] = State.Id(p), ["squad_id"] = (int)r.Json["squad_id"], ["shrine"] = shrine };
			return State.Ok();
		}

		static object Unhold(State s, Req r, JsonObject p)
		{
			var held = s.HeldTiles.Where(kv => (string)kv.Value["user_id"] == State.Id(p) && (int)kv.Value["squad_id"] == (int)r.Json["squad_id"]).ToList();
			if (held.Count == 0) return State.NotFound("stationed squad");
			foreach (var kv in held) s.HeldTiles.Remove(kv.Key);
			return State.Ok();
		}

		/// <summary>The market: sells the amount of a resource for silver (toSilver) or buys it with silver, at the exchange
		/// of the market rate listing that amount (the silver truncated, as the client's GetSilverValue reckons it).</summary>
		static object Trade(JsonObject p, string resource, int amount, bool toSilver)
		{
			JsonNode rate = State.StaticModel["market_config"]["rates"].AsArray().FirstOrDefault(x => State.Ints(x["amounts"]).Contains(amount));
			if (Resource(p, resource) == null || rate == null) return State.NotFound(rate == null ? "rate for " + amount : "resource");
			int silver = (int)(amount * (double)rate["exchange"]);
			Credit(p, resource, toSilver ? -amount : amount);
			Credit(p, "silver", toSilver ? silver : -silver);
			return State.Ok();
		}

		/// <summary>Each named resource gets the chosen gold_purchase offer's amount for its gold cost.</summary>
		static object BuyResources(Req r, JsonObject p)
		{
			foreach (var kv in r.Json["resources"].AsObject())
			{
				JsonNode offer = p["resources"]["gold_purchase"][kv.Key]?.AsArray().ElementAtOrDefault((int)kv.Value);
				if (offer == null) return State.NotFound("offer " + kv.Key);
				Credit(p, kv.Key, (int)offer["resources_to_fill"]);
				Credit(p, "premium", -(int)offer["gold_cost"]);
			}
			return State.Ok();
		}

		/// <summary>The chosen reward's amounts (premium, silver, food, wood, stone, ore, xp) are credited.</summary>
		static object ClaimReward(Req r, JsonObject p)
		{
			JsonObject rewards = p["kingdom"]["unclaimed_rewards"].AsObject();
			string id = r.Json["reward_id"].ToString();
			if (!rewards.ContainsKey(id)) return State.NotFound("reward");
			if (rewards[id]["choices"][r.Json["reward_choice"].ToString()] is not JsonObject choice) return State.NotFound("reward choice");
			foreach (var kv in choice) Credit(p, kv.Key.Replace("_amount", ""), (int)kv.Value);
			rewards.Remove(id);
			// The objective that gave the reward is done.
			if (p["kingdom"]["current_objectives"]?["objectives"] is JsonObject objectives)
				foreach (var o in objectives.Where(o => (string)o.Value["reward_id"] == id).ToList()) objectives.Remove(o.Key);
			return State.Ok(new JsonObject { ["reward_id"] = id, ["reward_choice"] = r.Json["reward_choice"].ToString() });
		}

		static object Acknowledge(Req r, JsonObject p)
		{
			var uuids = r.Json["notifications"].AsArray().Select(n => (string)n).ToList();
			foreach (JsonNode n in p["notifications"].AsArray().Where(n => uuids.Contains((string)n["uuid"])).ToList())
				p["notifications"].AsArray().Remove(n);
			return State.Ok();
		}
	}
}
