// Stand-in for the game's server: PvP (scouting other players' mines, attacking one, the attack's report kept
// for the defender) and village raids (a raid on another player's training camp: waiting for the defender,
// its progress, its end and its report). A user's new reports raise their sequence numbers (dAR, cRR in
// "user"), which makes their client fetch them. Gold and troops a player gains go through their own client's
// sub-commands; what a defender loses is changed here (stats, village, resources) and reaches their client
// as a newer part.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	public partial class GameServer {
		public const int NothingToScout = 701, NoSuchRaid = 702, NotRaidable = 703;
		// Trophies a loot or a raid moves from the loser to the winner; a raid loots this share of the defender's gold.
		const int PvPTrophies = 10, RaidTrophies = 5;
		const double RaidLootShare = 0.2;

		// Attacks started (by report id): attacker, defender, region and the gold the mine held.
		public readonly Dictionary<string, JObject> attacks = new Dictionary<string, JObject>();
		// Each user's defensive attack reports and camp raid reports, oldest first; raids by id.
		public readonly Dictionary<string, List<JObject>> defensiveReports = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);
		public readonly Dictionary<string, List<JObject>> campRaidReports = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);
		public readonly Dictionary<string, JObject> raids = new Dictionary<string, JObject>();

		static List<JObject> ReportsOf(Dictionary<string, List<JObject>> all, string username) {
			List<JObject> list;
			if (!all.TryGetValue(username, out list)) all[username] = list = new List<JObject>();
			return list;
		}

		static JObject Date(DateTime t) {
			return new JObject { ["sec"] = Sec(t), ["usec"] = 0 };
		}

		static int SecOf(JToken date) {
			return (int?)date?["sec"] ?? 0;
		}

		User Player(string name) {
			User user;
			if (!users.TryGetValue(name ?? "", out user)) throw new Refusal(NoSuchUser, "There is no player called " + name);
			return user;
		}

		static JObject AttackRank(User user) {
			var stats = user.Part("st");
			if (!(stats["aR"] is JObject)) stats["aR"] = new JObject { ["t"] = 0, ["a"] = 0, ["l"] = 0, ["s"] = 0, ["r"] = 0, ["p"] = 0, ["tr"] = 0 };
			return (JObject)stats["aR"];
		}

		static void AddTrophies(User user, int trophies) {
			var rank = AttackRank(user);
			rank["tr"] = Math.Max(0, ((int?)rank["tr"] ?? 0) + trophies);
			user.Changed("st");
		}

		// The gold a mine holds: what it made since it was last collected, up to its capacity.
		int MineGold(JObject defence, DateTime now) {
			var levels = (JArray)Region((string)defence["r"])["l"];
			var level = levels[Math.Min((int?)defence["l"] ?? 0, levels.Count - 1)];
			double minutes = Math.Max(0, Sec(now) - SecOf(defence["_lC"])) / 60.0;
			return (int)Math.Min((int)level["gC"], (int)level["gPM"] * minutes);
		}

		// A mine another player may attack: not looted, not shielded, not held by someone else's attack.
		bool Attackable(User owner, string region, User attacker, DateTime now) {
			var defence = owner.defences[region];
			var stats = MineStats(owner, region);
			if ((bool?)stats["iL"] == true) return false;
			if ((string)defence["_s"] == "Shielded" && SecOf(defence["_l"]?["until"]) > Sec(now)) return false;
			return SecOf(stats["l"]?["until"]) <= Sec(now) || (string)stats["l"]["owner"] == attacker.username;
		}

		JObject DefenceToAttack(User owner, string region, DateTime now) {
			var defence = (JObject)owner.defences[region].DeepClone();
			defence["_lG"] = MineGold(defence, now);
			return defence;
		}

		// Other players' mines in the region, nearest in attack rating first, leaving out those already scouted.
		[Command("game.fetchDefencesToAttack")]
		JObject FetchDefencesToAttack(Request req) {
			var me = LoggedIn(req);
			string region = req.Get("region");
			var previous = (req.GetJson("prev") as JArray ?? new JArray()).Select(p => (string)p).ToList();
			int rating = req.GetInt("rating");
			var found = users.Values.Where(u => u != me && !previous.Contains(u.username) && u.defences.ContainsKey(region) && Attackable(u, region, me, req.now))
				.OrderBy(u => Math.Abs(((int?)AttackRank(u)["a"] ?? 0) - rating)).Take(Math.Max(1, req.GetInt("amount", 1))).ToList();
			if (found.Count == 0) throw new Refusal(NothingToScout, "No other players were found. Try again soon");
			return new JObject {
				["users"] = new JArray(found.Select(u => u.username)),
				["alliances"] = new JArray(found.Select(u => AllianceOf(u))),
				["defences"] = new JArray(found.Select(u => DefenceToAttack(u, region, req.now)))
			};
		}

		// The attack holds the mine for its lock duration; the report id names it until it completes.
		[Command("game.startPvPAttack")]
		JObject StartPvPAttack(Request req) {
			var me = LoggedIn(req);
			var owner = Player(req.Get("uid"));
			string region = req.Get("r");
			if (owner == me || !owner.defences.ContainsKey(region)) throw new Refusal(NoSuchLocation, "That player has no mine there");
			if (!Attackable(owner, region, me, req.now)) throw new Refusal(NoSuchLocation, "This mine can't be attacked right now");
			var defence = DefenceToAttack(owner, region, req.now);
			// Each placeable of the defence drops an Arclite Shard (item 107) for the attacker's alliance.
			foreach (var placeable in defence["d"]?["p"] as JArray ?? new JArray()) placeable["dI"] = new JArray(new JObject { ["it"] = 107, ["a"] = 1 });
			var level = Region(region)["l"][(int?)defence["l"] ?? 0];
			var stats = MineStats(owner, region);
			stats["l"] = new JObject { ["owner"] = me.username, ["until"] = Date(req.now.AddSeconds((int?)level["lD"] ?? 60)) };
			stats["s"] = "UnderAttack";
			owner.Changed("st");
			string id = Guid.NewGuid().ToString("N").Substring(0, 24);
			attacks[id] = new JObject { ["at"] = me.username, ["de"] = owner.username, ["r"] = region, ["lG"] = defence["_lG"] };
			return new JObject { ["reportId"] = id, ["def"] = defence };
		}

		public const int NoSuchAttack = 604;

		// The end of a PvP attack (the client sends game.completeAttack only for PvP): the report, built from
		// what the attacker sent, goes to the defender; a loot marks the mine looted. An attack no longer held
		// is refused.
		[Command("game.completeAttack")]
		public JObject CompletePvPAttack(Request req) {
			var me = LoggedIn(req);
			JObject attack;
			if (!attacks.TryGetValue(req.Get("rId"), out attack) || (string)attack["at"] != me.username) throw new Refusal(NoSuchAttack, "This attack is over");
			attacks.Remove(req.Get("rId"));
			var owner = Player((string)attack["de"]);
			string region = (string)attack["r"];
			bool looted = req.Get("iL") == "1";
			int trophies = looted ? PvPTrophies : 0;
			var stats = MineStats(owner, region);
			stats["l"] = new JObject();
			stats["s"] = looted ? "Looted" : "Active";
			stats["at"] = ((int?)stats["at"] ?? 0) + 1;
			if (looted) {
				stats["iL"] = true;
				stats["dL"] = Date(req.now);
				stats["lo"] = ((int?)stats["lo"] ?? 0) + 1;
			}
			owner.Changed("st");
			var rank = AttackRank(me);
			if (looted) foreach (var key in new[] { "t", "a", "l", "s" }) rank[key] = ((int?)rank[key] ?? 0) + 1;
			else rank["s"] = 0;
			AddTrophies(me, trophies);
			AddTrophies(owner, -trophies);
			// The Arclite Shards among the attacker's won items go to their alliance.
			AddAllianceShards(me, (req.GetJson("aI")?["aI"] as JArray ?? new JArray()).Where(i => (int?)i["it"] == 107).Sum(i => (int?)i["a"] ?? 0));
			owner.defensiveReportSequence++;
			var report = new JObject {
				["_id"] = req.Get("rId"), ["d"] = Date(req.now), ["r"] = region, ["pD"] = req.GetInt("p"),
				["dD"] = req.GetJson("dD")?["dD"] ?? new JArray(), ["wL"] = looted ? 1 : 0, ["gL"] = looted ? (int)attack["lG"] : 0,
				["at"] = me.username, ["de"] = owner.username,
				["dR"] = new JObject { ["u"] = owner.username, ["r"] = req.GetJson("rD"), ["xp"] = 0, ["rC"] = 0, ["tC"] = -trophies, ["i"] = req.GetJson("dI")?["dI"] ?? new JArray() },
				["aR"] = new JObject { ["u"] = me.username, ["r"] = req.GetJson("rA"), ["xp"] = 0, ["rC"] = 0, ["tC"] = trophies, ["i"] = req.GetJson("aI")?["aI"] ?? new JArray() },
				["rC"] = 0, ["sId"] = owner.defensiveReportSequence, ["hCXP"] = false, ["hCL"] = false, ["hSR"] = false,
				["aL"] = req.GetInt("aL"), ["aA"] = AllianceOf(me), ["hD"] = req.GetJson("hD"),
				["uU"] = req.GetJson("uU")?["uU"] ?? new JArray(), ["tU"] = req.GetJson("tU")?["tU"] ?? new JArray(),
				["tK"] = req.GetJson("tK")?["tK"] ?? new JArray(), ["iU"] = req.GetJson("iU")?["iU"] ?? new JArray()
			};
			ReportsOf(defensiveReports, owner.username).Add(report);
			var answer = new JObject { ["aR"] = report.DeepClone() };
			// The last scouted mine of the region beaten: the region's scouting is rewarded.
			if (looted && req.GetInt("sDL", -1) == 0) {
				answer["cS_g"] = (int?)Region(region)["mSC"] ?? 0;
				answer["cS_t"] = PvPTrophies;
				AddTrophies(me, PvPTrophies);
			}
			return answer;
		}

		// The newest reports past the user's sequence number less count.
		static JObject NewestReports(List<JObject> reports, int sequence, Request req) {
			int from = sequence - req.GetInt("count");
			return new JObject { ["reports"] = new JArray(reports.Where(r => (int)r["sId"] > from)) };
		}

		[Command("game.defensiveAttackReports")]
		JObject DefensiveAttackReports(Request req) {
			var me = LoggedIn(req);
			return NewestReports(ReportsOf(defensiveReports, me.username), me.defensiveReportSequence, req);
		}

		JObject DefensiveReport(User me, string id) {
			var report = ReportsOf(defensiveReports, me.username).FirstOrDefault(r => (string)r["_id"] == id);
			if (report == null) throw new Refusal(NoSuchLocation, "That report can't be found");
			return report;
		}

		// Reports the client has seen (their xp counted) or whose loot it collected.
		[Command("game.defensiveAttackReports.update")]
		JObject UpdateDefensiveAttackReports(Request req) {
			var me = LoggedIn(req);
			foreach (var id in req.GetJson("ids") as JArray ?? new JArray()) {
				var report = DefensiveReport(me, (string)id);
				report[(bool)report["hCXP"] ? "hCL" : "hCXP"] = true;
			}
			return null;
		}

		[Command("game.defensiveAttackReports.updateFull")]
		JObject UpdateDefensiveAttackReportsFull(Request req) {
			var me = LoggedIn(req);
			foreach (var id in req.GetJson("hCids") as JArray ?? new JArray()) DefensiveReport(me, (string)id)["hCL"] = true;
			foreach (var id in req.GetJson("sRids") as JArray ?? new JArray()) DefensiveReport(me, (string)id)["hSR"] = true;
			return null;
		}

		[Command("game.defensiveAttackReports.archive")]
		JObject ArchiveDefensiveAttackReport(Request req) {
			var me = LoggedIn(req);
			ReportsOf(defensiveReports, me.username).Remove(DefensiveReport(me, req.Get("id")));
			return null;
		}

		[Command("game.campRaidReports")]
		JObject CampRaidReports(Request req) {
			var me = LoggedIn(req);
			return NewestReports(ReportsOf(campRaidReports, me.username), me.campRaidReportSequence, req);
		}

		// Village raids.

		static JObject Stats(User user) {
			return user.Part("st");
		}

		static JArray CampTroops(User user) {
			var camp = (user.Part("vi")["b"] as JArray ?? new JArray()).OfType<JObject>().FirstOrDefault(b => (int?)b["id"] == 3);
			return camp?["heldIndTroops"] as JArray ?? new JArray();
		}

		int RaidCampLimit { get { return (int?)codex["cVi"]["raidCampLimit"] ?? 5; } }

		int RaidLoot(User user) {
			return (int)(user.gold * RaidLootShare);
		}

		void SetRaidStatus(User user, string status, string by, DateTime now) {
			var stats = Stats(user);
			stats["rS"] = status;
			stats["rLB"] = by;
			stats["rLU"] = Date(now);
			user.Changed("st");
		}

		bool RaidOpen(User user, DateTime now) {
			var stats = Stats(user);
			return ((string)stats["rS"] ?? "open") == "open" || Sec(now) - SecOf(stats["rLU"]) > 60;
		}

		[Command("game.fetchUserVillage")]
		JObject FetchUserVillage(Request req) {
			LoggedIn(req);
			var user = Player(req.Get("u"));
			var stats = Stats(user);
			return new JObject {
				["isShielded"] = SecOf(stats["vSU"]) > Sec(req.now), ["village"] = user.Part("vi"),
				["raidStatus"] = (string)stats["rS"] ?? "open", ["raidLockUntil"] = stats["rLU"] ?? Date(new DateTime(1970, 1, 1)), ["gold"] = RaidLoot(user)
			};
		}

		// A raid starts at once on a defender who is away; one who is playing is told first (their next
		// request that may check raids starts it).
		[Command("game.attackUserVillage")]
		JObject AttackUserVillage(Request req) {
			var me = LoggedIn(req);
			var user = Player(req.Get("u"));
			if (user == me) throw new Refusal(NotRaidable, "You can't raid your own village");
			if (SecOf(Stats(user)["vSU"]) > Sec(req.now)) throw new Refusal(NotRaidable, "You can not attack this village as it is protected by a shield");
			if (!RaidOpen(user, req.now)) throw new Refusal(NotRaidable, "This village is already under attack!");
			if (CampTroops(me).Count < RaidCampLimit || CampTroops(user).Count < RaidCampLimit) throw new Refusal(NotRaidable, "Both camps need at least " + RaidCampLimit + " troops for a raid");
			if (SecOf(Stats(me)["vSU"]) > Sec(req.now)) {
				Stats(me)["vSU"] = Date(req.now);
				me.Changed("st");
			}
			bool away = (req.now - user.lastUpdate).TotalSeconds > 2 * ((int?)settings["pingInterval"] ?? 30);
			var raid = new JObject {
				["_id"] = Guid.NewGuid().ToString("N").Substring(0, 24), ["sD"] = Date(req.now), ["s"] = away ? "InProgress" : "PendingDefender", ["fT"] = "Pending",
				["wR"] = false, ["gL"] = 0, ["tr"] = 0, ["at"] = me.username, ["aL"] = req.GetInt("aL"), ["de"] = user.username,
				["aT"] = CampTroops(me).DeepClone(), ["dT"] = CampTroops(user).DeepClone(), ["aTK"] = new JArray(), ["dTK"] = new JArray(), ["sId"] = 0
			};
			raids[(string)raid["_id"]] = raid;
			SetRaidStatus(user, away ? "underAttack" : "attackIntent", me.username, req.now);
			return new JObject { ["isInstant"] = away, ["report"] = raid };
		}

		// On each request of a player: a request that may check raids (chkRaid) starts the raids waiting on them.
		void CheckRaids(Request req) {
			if (req.Get("chkRaid") != "1") return;
			foreach (var raid in raids.Values.Where(r => (string)r["de"] == req.user.username && (string)r["s"] == "PendingDefender")) {
				raid["dT"] = CampTroops(req.user).DeepClone();
				if (((JArray)raid["dT"]).Count < RaidCampLimit) {
					raid["s"] = "Completed";
					raid["fT"] = "DefenderInvalid";
					SetRaidStatus(req.user, "open", "", req.now);
				} else {
					raid["s"] = "InProgress";
					SetRaidStatus(req.user, "underAttack", (string)raid["at"], req.now);
				}
			}
		}

		JObject Raid(Request req, string key) {
			var me = LoggedIn(req);
			JObject raid;
			if (!raids.TryGetValue(req.Get(key), out raid) || (string)raid["at"] != me.username) throw new Refusal(NoSuchRaid, "That raid can't be found");
			return raid;
		}

		[Command("game.checkPendingAttackUserVillage")]
		JObject CheckPendingAttackUserVillage(Request req) {
			return new JObject { ["report"] = Raid(req, "id") };
		}

		[Command("game.cancelVillageAttack")]
		JObject CancelVillageAttack(Request req) {
			var raid = Raid(req, "id");
			if ((string)raid["s"] != "PendingDefender") return null;
			raid["s"] = "Completed";
			raid["fT"] = "WaitCancelled";
			SetRaidStatus(Player((string)raid["de"]), "open", "", req.now);
			return null;
		}

		static JArray Killed(Request req, string key) {
			return req.GetJson(key)?[key] as JArray ?? new JArray();
		}

		// The raid goes on: the troops killed so far, and the defender stays held.
		[Command("game.updateVillageAttack")]
		JObject UpdateVillageAttack(Request req) {
			var raid = Raid(req, "rId");
			if ((string)raid["s"] != "InProgress") return null;
			raid["aTK"] = Killed(req, "aTK");
			raid["dTK"] = Killed(req, "dTK");
			SetRaidStatus(Player((string)raid["de"]), "underAttack", (string)raid["at"], req.now);
			return null;
		}

		// The raid's end; sent again when an answer is late, so a raid already over answers its report as it was.
		[Command("game.completeVillageAttack")]
		JObject CompleteVillageAttack(Request req) {
			var raid = Raid(req, "rId");
			if ((string)raid["s"] == "Completed") return new JObject { ["cRR"] = raid };
			var me = req.user;
			var user = Player((string)raid["de"]);
			bool raided = req.Get("wR") == "1";
			raid["s"] = "Completed";
			raid["fT"] = req.Get("iR") == "1" ? "Retreated" : "Completed";
			raid["wR"] = raided;
			raid["aTK"] = Killed(req, "aTK");
			raid["dTK"] = Killed(req, "dTK");
			raid["gL"] = raided ? RaidLoot(user) : 0;
			raid["tr"] = RaidTrophies;
			user.gold -= (int)raid["gL"];
			var killed = ((JArray)raid["dTK"]).Select(t => (int?)t["id"]).ToList();
			foreach (var troop in CampTroops(user).Where(t => killed.Contains((int?)t["id"])).ToList()) troop.Remove();
			user.Changed("vi");
			AddTrophies(me, raided ? RaidTrophies : -RaidTrophies);
			AddTrophies(user, raided ? -RaidTrophies : RaidTrophies);
			SetRaidStatus(user, "open", "", req.now);
			user.campRaidReportSequence++;
			raid["sId"] = user.campRaidReportSequence;
			ReportsOf(campRaidReports, user.username).Add(raid);
			return new JObject { ["cRR"] = raid };
		}
	}
}
