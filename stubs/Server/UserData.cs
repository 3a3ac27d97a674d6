// Stand-in for the game's server: the players it keeps, and the user data they sync. The client sends
// a changed part (o_uD3_pr, in, mi, vi, de) or the sync id of the one it has (o_pr_sId, ...); the server
// keeps the newest, applies the resource sub-commands (o_uD3_cmds) to its own copy of the resources, and
// answers a part (i_uD3_*) only where its copy is newer than the client's.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	public class User {
		public string _id = Guid.NewGuid().ToString("N").Substring(0, 24);
		public string username;
		public string password = "";
		public string email = "";
		public string userKey = Guid.NewGuid().ToString("N");
		public int privilege;
		public int creatorPrivilege;
		public DateTime dateAdded;
		public DateTime lastUpdate;
		// The parts of the user data as the client last wrote them ("pr", "in", "mi", "vi"), and the
		// stats the server owns ("st"); each carries its sync id "sId".
		public readonly Dictionary<string, JObject> parts = new Dictionary<string, JObject>();
		public readonly Dictionary<string, JObject> defences = new Dictionary<string, JObject>();
		public int gold, crystal, xp;
		public int mailSequence, attackReportSequence, defensiveReportSequence, campRaidReportSequence;

		public JObject Part(string key) {
			JObject part;
			if (!parts.TryGetValue(key, out part)) parts[key] = part = new JObject { ["sId"] = 0 };
			return part;
		}

		public static int SyncId(JToken part) {
			return part != null && part["sId"] != null ? (int)part["sId"] : 0;
		}

		// A change the server makes to a part the client keeps: the client takes it on its next answer.
		public void Changed(string key) {
			var part = Part(key);
			part["sId"] = SyncId(part) + 1;
		}

		public string ResourcesHash() {
			return GameServer.Md5("" + gold + crystal + xp);
		}

		public JObject Resources() {
			return new JObject { ["g"] = gold, ["c"] = crystal, ["xp"] = xp };
		}

		public JObject Defences() {
			return new JObject { ["d"] = new JObject(defences.Select(d => new JProperty(d.Key, d.Value))) };
		}

		// All of the user data, as FreezerUserData3 reads it.
		public JObject FullData() {
			return new JObject {
				["profile"] = Part("pr"),
				["defences"] = Defences(),
				["inventory"] = Part("in"),
				["missions"] = Part("mi"),
				["village"] = Part("vi"),
				["resources"] = Resources(),
				["stats"] = Part("st"),
				["menagerie"] = Part("me")
			};
		}

		// The user as GameClientUser and FreezerUser read it.
		public JObject ToJson() {
			return new JObject {
				["_id"] = _id,
				["username"] = username,
				["email"] = email,
				["contact"] = false,
				["dateAdded"] = new JObject { ["sec"] = GameServer.Sec(dateAdded) },
				["lastUpdate"] = new JObject { ["sec"] = GameServer.Sec(lastUpdate) },
				["privilege"] = privilege,
				["consecutiveDays"] = 1,
				["dailyReward"] = false,
				["mailBox"] = new JObject { ["sequenceId"] = mailSequence },
				["aAR"] = new JObject { ["s"] = attackReportSequence },
				["dAR"] = new JObject { ["s"] = defensiveReportSequence },
				["cRR"] = new JObject { ["s"] = campRaidReportSequence },
				["cP"] = creatorPrivilege
			};
		}
	}

	public partial class GameServer {
		static readonly string[] clientParts = { "pr", "in", "mi", "vi" };

		// Takes the whole user data a client sends on registering.
		public static void TakeFullData(User user, JObject data) {
			if (data == null) return;
			var names = new Dictionary<string, string> { { "profile", "pr" }, { "inventory", "in" }, { "missions", "mi" }, { "village", "vi" }, { "stats", "st" }, { "menagerie", "me" } };
			foreach (var n in names) {
				if (data[n.Key] is JObject) user.parts[n.Value] = (JObject)data[n.Key];
			}
			var resources = data["resources"] as JObject;
			if (resources != null) {
				user.gold = (int?)resources["g"] ?? 0;
				user.crystal = (int?)resources["c"] ?? 0;
				user.xp = (int?)resources["xp"] ?? 0;
			}
			var defences = data["defences"]?["d"] as JObject;
			if (defences != null) foreach (var d in defences.Properties()) if (d.Value is JObject) user.defences[d.Name] = (JObject)d.Value;
		}

		void TakeUserData(Request req) {
			var user = req.user;
			user.lastUpdate = req.now;
			foreach (var key in clientParts) {
				var part = req.GetJson("o_uD3_" + key) as JObject;
				if (part != null) user.parts[key] = part;
			}
			var defs = req.GetJson("o_uD3_de")?["defs"] as JArray;
			if (defs != null) {
				foreach (var d in defs.OfType<JObject>()) user.defences[(string)d["r"] ?? "a"] = d;
			}
			var cmds = req.GetJson("o_uD3_cmds")?["cmds"] as JArray;
			if (cmds != null) foreach (var c in cmds.OfType<JObject>()) ApplySubCommand(user, c);
			CheckRaids(req);
		}

		// The resource sub-commands the client has already applied to its own copy.
		static void ApplySubCommand(User user, JObject cmd) {
			string type = ((string)cmd["__type"] ?? "").Split('\\').Last();
			int amount = (int?)cmd["a"] ?? 0;
			switch (type) {
				case "SpendGoldCommand": user.gold = Math.Max(0, user.gold - amount); break;
				case "SpendCrystalCommand": user.crystal = Math.Max(0, user.crystal - amount); break;
				case "CollectGoldCommand": user.gold += amount; break;
				case "CollectCrystalCommand": user.crystal += amount; break;
				case "EarnXPCommand": user.xp += amount; break;
			}
		}

		void GiveUserData(Request req) {
			var user = req.user;
			if (user == null || req.answer["error"] != null) return;
			req.answer["username"] = user.username;
			req.answer["userKey"] = user.userKey;
			req.answer["user"] = user.ToJson();
			if (req.answer["i_uD3"] != null) return;
			foreach (var key in clientParts.Concat(new[] { "st" })) {
				if (req.form.ContainsKey("o_uD3_" + key)) continue;
				int clientSyncId = req.GetInt("o_" + key + "_sId", -1);
				if (user.parts.ContainsKey(key) && User.SyncId(user.parts[key]) > clientSyncId) req.answer["i_uD3_" + key] = user.parts[key];
			}
			if (req.form.ContainsKey("o_re_H") && req.Get("o_re_H") != user.ResourcesHash()) req.answer["i_uD3_re"] = user.Resources();
			bool newer = false;
			foreach (var d in user.defences) {
				int clientSyncId = req.GetInt("o_d" + d.Key.ToUpper() + "_sId", req.GetInt("o_d_sId", -2));
				if (clientSyncId != -2 && User.SyncId(d.Value) > clientSyncId) newer = true;
			}
			if (newer) req.answer["i_uD3_d"] = user.Defences();
		}
	}
}
