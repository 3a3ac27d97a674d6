// Stand-in for the game's server: the world map's commands (locations, mines, defences, expeditions).
// A mine's stats (looted or not) are the server's: they go back in the stats part (i_uD3_st "mS").
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	public partial class GameServer {
		public const int NoSuchLocation = 601, NoSuchMine = 602, NoSuchRegion = 603;

		// The locations the location editor has sent in: name, sender and the defence data.
		public readonly List<JObject> sentLocations = new List<JObject>();

		JObject Location(int id) {
			return codex["cLo"]["locations"].OfType<JObject>().FirstOrDefault(l => (int)l["_id"] == id);
		}

		JObject Region(string id) {
			return codex["cWo"]["regions"].OfType<JObject>().FirstOrDefault(r => (string)r["_id"] == id);
		}

		static User LoggedIn(Request req) {
			if (req.user == null) throw new Refusal(NoSuchUser, "Please log in again");
			return req.user;
		}

		// The stats of a user's mine in a region, made when the mine is first asked for.
		static JObject MineStats(User user, string region) {
			var stats = user.Part("st");
			var mines = stats["mS"] as JObject;
			if (mines == null) stats["mS"] = mines = new JObject();
			if (!(mines[region] is JObject)) mines[region] = new JObject { ["re"] = region, ["s"] = "Active", ["iL"] = false, ["r"] = 0, ["at"] = 0, ["lo"] = 0, ["t"] = 0 };
			return (JObject)mines[region];
		}

		[Command("guest.getLocationFull")]
		JObject GetLocationFull(Request req) {
			var location = Location(req.GetInt("id", -1));
			if (location == null) throw new Refusal(NoSuchLocation, "This location can't be found.");
			return new JObject { ["location"] = location };
		}

		[Command("guest.sendLocation")]
		JObject SendLocation(Request req) {
			string name = req.Get("name").Trim();
			if (name.Length == 0) throw new Refusal(EmptyName, "Please enter a name");
			var data = req.GetJson("data") as JObject;
			if (data == null) throw new Refusal(400, "The location data can't be read");
			sentLocations.Add(new JObject { ["name"] = name, ["username"] = req.Get("username"), ["data"] = data });
			return null;
		}

		[Command("game.addNewMine")]
		JObject AddNewMine(Request req) {
			var user = LoggedIn(req);
			string region = req.Get("r");
			if (Region(region) == null) throw new Refusal(NoSuchRegion, "There is no such region");
			MineStats(user, region);
			user.Changed("st");
			return null;
		}

		[Command("game.repairMine")]
		JObject RepairMine(Request req) {
			var user = LoggedIn(req);
			string region = req.Get("r");
			if (!user.defences.ContainsKey(region)) throw new Refusal(NoSuchMine, "You don't have a mine there");
			var stats = MineStats(user, region);
			stats["iL"] = false;
			stats["s"] = "Active";
			user.Changed("st");
			return null;
		}

		[Command("game.fetchDefence")]
		JObject FetchDefence(Request req) {
			LoggedIn(req);
			User owner;
			JObject defence;
			if (!users.TryGetValue(req.Get("u"), out owner) || !owner.defences.TryGetValue(req.Get("r"), out defence)) {
				throw new Refusal(NoSuchMine, "That player has no mine there");
			}
			return new JObject { ["defence"] = defence };
		}

		// Each expedition the client says is over: still running (Pending), ambushed when its troops'
		// levels add up to less than the expedition's level, else a success: the troops come back (one
		// level up while below the Barracks' level), the carried item is used up for a bonus item, and
		// the loot sack holds gold by level and troops. A region b expedition upgrades the mine's gate.
		[Command("game.completeExpeditions")]
		JObject CompleteExpeditions(Request req) {
			var user = LoggedIn(req);
			int barracksLevel = req.GetInt("bL");
			var results = new JArray();
			foreach (var exp in (req.GetJson("e")?["exp"] as JArray ?? new JArray()).OfType<JObject>()) {
				int id = (int?)exp["id"] ?? -1;
				var region = codex["cWo"]["regions"].OfType<JObject>().FirstOrDefault(r => r["ex"] is JArray && r["ex"].Any(e => (int)e["id"] == id));
				if (region == null) throw new Refusal(NoSuchLocation, "There is no such Mini Quest running");
				var info = region["ex"].First(e => (int)e["id"] == id);
				var troops = exp["iT"] as JArray ?? new JArray();
				var items = exp["sI"] as JArray ?? new JArray();
				var result = new JObject {
					["id"] = id, ["dC"] = new JObject { ["sec"] = Sec(req.now), ["usec"] = 0 }, ["u"] = user.username,
					["iT"] = troops, ["sI"] = items, ["iTR"] = new JArray(), ["sIR"] = new JArray(), ["iL"] = new JArray(),
					["bIL"] = new JArray(), ["lSIL"] = new JArray(), ["iDU"] = false, ["dUC"] = 0
				};
				results.Add(result);
				if (Sec(req.now) < ((int?)exp["eT"]?["sec"] ?? 0)) {
					result["t"] = "Pending";
					continue;
				}
				int level = (int?)info["l"] ?? 1;
				if (troops.Sum(t => ((int?)t["l"] ?? 0) + 1) < level) {
					result["t"] = "Ambush";
					continue;
				}
				result["t"] = "Success";
				foreach (JObject troop in troops) {
					var back = (JObject)troop.DeepClone();
					int l = (int?)troop["l"] ?? 0;
					var unit = codex["cUn"]["units"].OfType<JObject>().FirstOrDefault(u => (string)u["t"] == (string)troop["uT"]);
					if (l + 1 < barracksLevel && unit != null && l + 1 < ((JArray)unit["l"]).Count) back["l"] = l + 1;
					((JArray)result["iTR"]).Add(back);
				}
				((JArray)result["lSIL"]).Add(new JObject { ["it"] = 100, ["a"] = 10 * level * troops.Count });
				if (items.Count > 0) ((JArray)result["bIL"]).Add(new JObject { ["it"] = 600, ["a"] = 1 });
				JObject mine;
				if ((string)region["_id"] == "b" && user.defences.TryGetValue("b", out mine) && (mine["d"]?["p"] as JArray ?? new JArray()).Any(p => (string)p["t"] == "GateDevice")) {
					result["iDU"] = true;
					result["dUC"] = 1;
				}
			}
			return new JObject { ["results"] = results };
		}
	}
}
