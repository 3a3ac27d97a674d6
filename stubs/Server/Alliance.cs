// Stand-in for the game's server: alliances (guilds) and chat. It keeps each alliance (owner, description,
// type, members with ranks, applications, shards) and each user's alliance id in their stats ("aId"); an
// answer to a member carries the alliance (uD2A) whenever the client's copy is older (uDASid, uDAId).
// Chat rooms keep their messages; game.feed answers those newer than the client's dateHint.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	public class Guild {
		public string name, owner, description = "", regType = "OPEN";
		public DateTime dateAdded;
		public int memberLimit, shards, syncId = 1;
		// Members by name: their rank (0 Member, 1 Officer, 2 General, 3 Leader) and the shards they gave.
		public readonly Dictionary<string, int> ranks = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		public readonly Dictionary<string, int> memberShards = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		public readonly List<string> applications = new List<string>();

		public bool IsFull { get { return ranks.Count >= memberLimit; } }
		public void Changed() { syncId++; }
	}

	public partial class GameServer {
		public const int GuildNameTaken = 301, NoSuchGuild = 302, InAGuild = 303, NotInGuild = 304, GuildFull = 305, NotAdmin = 306, GuildClosed = 307, NoSuchMember = 308, RankLimit = 309, NotEnoughShards = 310, NeedsAccount = 311;

		public readonly Dictionary<string, Guild> guilds = new Dictionary<string, Guild>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, List<JObject>> chatRooms = new Dictionary<string, List<JObject>>();
		int chatCount;

		public string AllianceOf(User user) {
			var id = user == null ? "" : (string)user.Part("st")["aId"] ?? "";
			return guilds.ContainsKey(id) ? guilds[id].name : "";
		}

		void SetAlliance(User user, string id) {
			user.Part("st")["aId"] = id;
			user.Changed("st");
		}

		// The asker, who must be a registered player.
		static User Me(Request req) {
			if (req.user == null) throw new Refusal(NeedsAccount, "Please register first");
			return req.user;
		}

		Guild MyGuild(Request req) {
			Guild g;
			if (!guilds.TryGetValue(AllianceOf(req.user), out g)) throw new Refusal(NotInGuild, "You're not in a guild");
			return g;
		}

		Guild GuildNamed(string name) {
			Guild g;
			if (!guilds.TryGetValue(name ?? "", out g)) throw new Refusal(NoSuchGuild, "There is no guild called " + name);
			return g;
		}

		Guild AdminGuild(Request req) {
			var g = MyGuild(req);
			if (g.ranks[req.user.username] < 2) throw new Refusal(NotAdmin, "Only a Leader or General can do that");
			return g;
		}

		User MemberOf(Guild g, string name) {
			User u;
			if (!g.ranks.ContainsKey(name ?? "") || !users.TryGetValue(name, out u)) throw new Refusal(NoSuchMember, name + " is not in your guild");
			return u;
		}

		public static int Trophies(User u) { return (int?)u.Part("st")["aR"]?["tr"] ?? 0; }
		public static int ArmyRating(User u) { return (int?)u.Part("vi")["aR"] ?? 0; }

		// The hero level for an amount of xp, as CodexGeneral.GetXPStatus counts it.
		public int Level(int xp) {
			var levels = (JArray)codex["cGe"]["xpLevels"];
			int i = 0;
			while (i < levels.Count - 1 && xp >= (int)levels[i]["xp"]) i++;
			return Math.Max(i, 1);
		}

		// Alliance scores: the sum of their members' trophies (or army ratings); rank 1 is the highest.
		public List<Guild> RankedGuilds(Func<User, int> rating) {
			return guilds.Values.OrderByDescending(g => Score(g, rating)).ThenBy(g => g.name).ToList();
		}

		public int Score(Guild g, Func<User, int> rating) {
			return g.ranks.Keys.Where(users.ContainsKey).Sum(n => rating(users[n]));
		}

		// The alliance as Client.Data.Codex.Alliance reads it.
		public JObject GuildJson(Guild g) {
			var members = new JObject();
			foreach (var m in g.ranks) {
				User u;
				users.TryGetValue(m.Key, out u);
				members[m.Key] = new JObject {
					["r"] = u == null ? 0 : Trophies(u), ["ra"] = m.Value, ["uL"] = u == null ? 1 : Level(u.xp),
					["s"] = g.memberShards.ContainsKey(m.Key) ? g.memberShards[m.Key] : 0
				};
			}
			return new JObject {
				["_id"] = g.name, ["o"] = g.owner, ["dA"] = new JObject { ["sec"] = Sec(g.dateAdded), ["usec"] = 0 },
				["mL"] = g.memberLimit, ["d"] = g.description, ["rT"] = g.regType,
				["aR"] = new JObject { ["s"] = Score(g, Trophies), ["r"] = RankedGuilds(Trophies).IndexOf(g) + 1, ["rC"] = 0 },
				["syncId"] = g.syncId, ["s"] = g.shards, ["m"] = members
			};
		}

		// Every answer to a member whose copy of the alliance is older carries it (called by Api).
		void GiveAlliance(Request req) {
			if (req.user == null || req.answer["error"] != null) return;
			Guild g;
			if (!guilds.TryGetValue(AllianceOf(req.user), out g)) return;
			if (req.Get("uDAId") != g.name || req.GetInt("uDASid", -1) != g.syncId) req.answer["uD2A"] = GuildJson(g);
		}

		// Arclite shards a member earns go to their alliance (for the battle's results).
		public void AddAllianceShards(User user, int amount) {
			Guild g;
			if (amount <= 0 || !guilds.TryGetValue(AllianceOf(user), out g)) return;
			g.shards += amount;
			g.memberShards[user.username] = (g.memberShards.ContainsKey(user.username) ? g.memberShards[user.username] : 0) + amount;
			g.Changed();
		}

		void AddMember(Guild g, User u, int rank) {
			g.ranks[u.username] = rank;
			g.applications.RemoveAll(a => string.Equals(a, u.username, StringComparison.OrdinalIgnoreCase));
			SetAlliance(u, g.name);
			g.Changed();
		}

		void RemoveMember(Guild g, User u) {
			g.ranks.Remove(u.username);
			SetAlliance(u, "");
			if (g.ranks.Count == 0) { guilds.Remove(g.name); return; }
			if (string.Equals(g.owner, u.username, StringComparison.OrdinalIgnoreCase)) {
				g.owner = g.ranks.OrderByDescending(m => m.Value).First().Key;
				g.ranks[g.owner] = 3;
			}
			g.Changed();
		}

		[Command("game.alliance.create")]
		JObject CreateAlliance(Request req) {
			string name = req.Get("name").Trim();
			if (AllianceOf(Me(req)).Length > 0) throw new Refusal(InAGuild, "You're already in a guild!");
			if (guilds.ContainsKey(name)) throw new Refusal(GuildNameTaken, "That guild name is taken");
			var g = new Guild {
				name = name, owner = req.user.username, description = req.Get("description"), dateAdded = req.now,
				regType = req.Get("type") == "INVITE" ? "INVITE" : "OPEN", memberLimit = (int?)codex["cGe"]["mGS"] ?? 20
			};
			guilds[name] = g;
			AddMember(g, req.user, 3);
			return null;
		}

		[Command("game.alliance.selectJoinGuilds")]
		JObject SelectJoinGuilds(Request req) {
			string mine = AllianceOf(req.user);
			var list = RankedGuilds(Trophies).Where(g => g.regType != "CLOSED" && !g.IsFull && g.name != mine).Take(20);
			return new JObject { ["guilds"] = new JArray(list.Select(g => new JObject { ["_id"] = g.name, ["o"] = g.owner, ["d"] = g.description, ["rT"] = g.regType })) };
		}

		[Command("game.alliance.find")]
		JObject FindAlliance(Request req) {
			string search = req.Get("search").Trim();
			var found = guilds.Values.Where(g => g.name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).OrderBy(g => g.name).Take(50);
			return new JObject { ["alliances"] = new JArray(found.Select(GuildJson)) };
		}

		[Command("game.alliance.get")]
		JObject GetAlliance(Request req) {
			return new JObject { ["alliance"] = GuildJson(GuildNamed(req.Get("name"))) };
		}

		[Command("game.alliance.members")]
		JObject AllianceMembers(Request req) {
			return new JObject { ["alliance"] = GuildJson(GuildNamed(req.Get("name"))) };
		}

		[Command("game.alliance.apply")]
		JObject ApplyAlliance(Request req) {
			var g = GuildNamed(req.Get("name"));
			if (AllianceOf(Me(req)).Length > 0) throw new Refusal(InAGuild, "You're already in a guild!");
			if (g.regType == "CLOSED") throw new Refusal(GuildClosed, "You cannot join a closed guild");
			if (!g.applications.Contains(req.user.username, StringComparer.OrdinalIgnoreCase)) g.applications.Add(req.user.username);
			return null;
		}

		[Command("game.alliance.join")]
		JObject JoinAlliance(Request req) {
			var g = GuildNamed(req.Get("name"));
			if (AllianceOf(Me(req)).Length > 0) throw new Refusal(InAGuild, "You're already in a guild!");
			if (g.regType != "OPEN") throw new Refusal(GuildClosed, "This guild only takes members by request");
			if (g.IsFull) throw new Refusal(GuildFull, "You cannot join a full guild");
			AddMember(g, req.user, 0);
			return null;
		}

		[Command("game.alliance.getApplications")]
		JObject GetApplications(Request req) {
			var g = MyGuild(req);
			var list = g.applications.Where(users.ContainsKey).Select(n => users[n]);
			return new JObject { ["a"] = new JArray(list.Select(u => new JObject { ["u"] = u.username, ["uL"] = Level(u.xp), ["t"] = Trophies(u), ["m"] = "" })) };
		}

		[Command("game.alliance.approve")]
		JObject ApproveApplication(Request req) {
			var g = AdminGuild(req);
			string name = req.Get("user");
			User u;
			if (!g.applications.Contains(name, StringComparer.OrdinalIgnoreCase) || !users.TryGetValue(name, out u)) throw new Refusal(NoSuchMember, name + " has not asked to join");
			if (AllianceOf(u).Length > 0) {
				g.applications.RemoveAll(a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase));
				throw new Refusal(InAGuild, name + " is already in a guild");
			}
			if (g.IsFull) throw new Refusal(GuildFull, "Your guild is full");
			AddMember(g, u, 0);
			return null;
		}

		[Command("game.alliance.reject")]
		JObject RejectApplication(Request req) {
			var g = AdminGuild(req);
			g.applications.RemoveAll(a => string.Equals(a, req.Get("user"), StringComparison.OrdinalIgnoreCase));
			return null;
		}

		[Command("game.alliance.kick")]
		JObject KickMember(Request req) {
			var g = AdminGuild(req);
			var u = MemberOf(g, req.Get("user"));
			if (g.ranks[u.username] >= g.ranks[req.user.username]) throw new Refusal(NotAdmin, "You can't remove a " + (g.ranks[u.username] == 3 ? "Leader" : "General"));
			RemoveMember(g, u);
			return null;
		}

		[Command("game.alliance.updateMember")]
		JObject UpdateMember(Request req) {
			var g = AdminGuild(req);
			var u = MemberOf(g, req.Get("user"));
			int rank = g.ranks[u.username] + Math.Sign(req.GetInt("change"));
			if (g.ranks[u.username] == 3 || rank < 0 || rank > 2) throw new Refusal(RankLimit, "That rank can't change that way");
			g.ranks[u.username] = rank;
			g.Changed();
			return null;
		}

		[Command("game.alliance.leave")]
		JObject LeaveAlliance(Request req) {
			RemoveMember(MyGuild(req), req.user);
			return null;
		}

		// A gift to a member travels as mail: the item (or troop) arrives in the recipient's mailbox.
		[Command("game.alliance.donate")]
		JObject DonateToMember(Request req) {
			var g = MyGuild(req);
			var to = MemberOf(g, req.Get("user"));
			var item = req.GetJson("item") as JObject;
			var troop = req.GetJson("troop") as JObject;
			if (item == null && troop == null) throw new Refusal(400, "Nothing to donate");
			if (item != null) item["in"] = -1;
			SendMail(to, req.user.username, "A gift from " + req.user.username, req.user.username + " has donated to you from your guild " + g.name + ".",
				item == null ? null : new JArray(item), troop == null ? null : new JArray(troop), req.now);
			return null;
		}

		[Command("game.alliance.save")]
		JObject SaveAllianceSettings(Request req) {
			var g = AdminGuild(req);
			string type = req.Get("rT");
			if (type != "OPEN" && type != "INVITE" && type != "CLOSED") throw new Refusal(400, "Unknown guild type " + type);
			g.regType = type;
			g.Changed();
			return null;
		}

		[Command("game.alliance.updateMessage")]
		JObject UpdateAllianceMessage(Request req) {
			var g = AdminGuild(req);
			g.description = req.Get("message");
			g.Changed();
			return null;
		}

		// The alliance pays its shards for a market item whose cost is Arclite; the item goes to the buyer.
		[Command("game.alliance.purchaseItem")]
		JObject PurchaseForAlliance(Request req) {
			var g = AdminGuild(req);
			int itemId = req.GetInt("itemId", -1);
			var cost = ((JArray)codex["cMa"]["items"]).Where(i => (int)i["id"] == itemId).SelectMany(i => i["c"]).FirstOrDefault(c => (string)c["t"] == "Arclite");
			if (cost == null) throw new Refusal(400, "That can't be bought with Arclite Shards");
			int amount = (int)cost["a"];
			if (g.shards < amount) throw new Refusal(NotEnoughShards, "Your guild doesn't have enough Arclite Shards for this yet!");
			g.shards -= amount;
			g.Changed();
			var inventory = req.user.Part("in");
			var items = inventory["i"] as JArray ?? (JArray)(inventory["i"] = new JArray());
			var used = new HashSet<int>(items.Select(i => (int?)i["in"] ?? -1));
			int slot = 0;
			while (used.Contains(slot)) slot++;
			items.Add(new JObject { ["in"] = slot, ["it"] = itemId, ["a"] = 1, ["d"] = 0 });
			req.user.Changed("in");
			return null;
		}

		// Chat: a message is kept in its room; the answer holds the room's messages newer than dateHint,
		// newest first. The alliance room is the asker's own alliance, so only its members see it.
		[Command("game.feed")]
		JObject Feed(Request req) {
			string type = req.Get("type", "global");
			Me(req);
			string room = type == "alliance" ? "alliance/" + AllianceOf(req.user) : type + "/" + req.Get("target");
			if (type == "alliance" && AllianceOf(req.user).Length == 0) throw new Refusal(NotInGuild, "You're not in a guild");
			List<JObject> messages;
			if (!chatRooms.TryGetValue(room, out messages)) chatRooms[room] = messages = new List<JObject>();
			string text = req.Get("msg");
			if (text.Length > 0) {
				messages.Add(new JObject {
					["__type"] = "Freezer\\data\\feed\\ChatFeedItem", ["id"] = (++chatCount).ToString(), ["type"] = type.ToUpper(),
					["dateAdded"] = new JObject { ["sec"] = Sec(req.now), ["usec"] = 0 },
					["user"] = req.user.username, ["rank"] = req.GetInt("rank"), ["message"] = text, ["privilege"] = req.user.privilege
				});
			}
			int since = req.GetInt("dateHint");
			var feed = messages.Where(m => (int)m["dateAdded"]["sec"] > since).Reverse().Take(50);
			var answer = new JObject { ["feed"] = new JArray(feed) };
			if (messages.Count > 0 && type == "alliance") answer["aFId"] = messages.Last()["id"];
			return answer;
		}
	}
}
