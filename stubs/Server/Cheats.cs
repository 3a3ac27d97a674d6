// Stand-in for the game's server: its creators (the accounts its own data marks with creator privilege,
// Data/creators.json), and the best hero loadout per level that the creators' cheat loadout menu asks for.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	public partial class GameServer {
		public const int NotCreator = 401;

		// The creators' accounts, as the server that the start runs keeps them (a test's server has its own players).
		public GameServer LoadCreators() {
			foreach (JObject c in JArray.Parse(File.ReadAllText(DataFile("creators.json")))) {
				var user = new User { username = (string)c["username"], password = (string)c["password"], creatorPrivilege = (int)c["cP"], dateAdded = Now, lastUpdate = Now };
				TakeFullData(user, c["data"] as JObject);
				users[user.username] = user;
			}
			return this;
		}

		// For each xp level, the dearest sword and armour piece of each kind the hero may use at that level.
		[Command("game.getMaxHeroes")]
		JObject GetMaxHeroes(Request req) {
			if (req.user == null || req.user.creatorPrivilege <= 0) throw new Refusal(NotCreator, "Only creators may do that");
			var items = codex["cIt"];
			var heroes = new JArray();
			int levels = codex["cGe"]["xpLevels"].Count();
			for (int level = 1; level <= levels; level++) {
				var hero = new JObject();
				Func<JToken, bool> usable = i => (i["uR"] ?? new JArray()).All(r => (string)r["t"] != "XpLevel" || (int)r["ti"] <= level);
				Action<string, System.Collections.Generic.IEnumerable<JToken>> best = (key, list) => {
					var item = list.Where(usable).OrderByDescending(i => (int?)i["sP"] ?? 0).FirstOrDefault();
					if (item != null) hero[key] = new JObject { ["in"] = -1, ["it"] = item["id"], ["a"] = 1, ["d"] = 0 };
				};
				best("w", items["swords"].Where(i => (string)i["weaponType"] == "Sword"));
				foreach (var slot in new[] { "he:Helmet", "t:Torso", "a:Arms", "ha:Hands", "l:Legs" }) {
					string[] s = slot.Split(':');
					best(s[0], items["armourItems"].Where(i => (string)i["_aT"] == s[1]));
				}
				heroes.Add(hero);
			}
			return new JObject { ["heroes"] = heroes };
		}
	}
}
