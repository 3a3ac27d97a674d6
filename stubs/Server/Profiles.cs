// Stand-in for the game's server: another player's profile, built from what that player's client last
// synced (xp, stats, village, profile and inventory for the hero's equipment), and reports of players.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	public partial class GameServer {
		// Reports of players: who reported whom, and when.
		public readonly List<JObject> reports = new List<JObject>();

		// The hero's equipped items, found in the inventory by the profile's inventory ids (HeroInstanceDef keys).
		static JObject HeroJson(User u) {
			var hero = u.Part("pr")["h"] as JObject ?? new JObject();
			var items = u.Part("in")["i"] as JArray ?? new JArray();
			var json = new JObject();
			var slots = new[] { "he", "helmetId", "t", "torsoId", "a", "armsId", "ha", "handsId", "l", "legsId", "w", "weaponId" };
			for (int i = 0; i < slots.Length; i += 2) {
				int id = (int?)hero[slots[i + 1]] ?? -1;
				var item = id < 0 ? null : items.FirstOrDefault(it => (int?)it["in"] == id);
				if (item != null) json[slots[i]] = item.DeepClone();
			}
			return json;
		}

		[Command("game.getUserProfile")]
		JObject GetUserProfile(Request req) {
			var u = UserNamed(req.Get("u"));
			return new JObject {
				["targetUser"] = new JObject {
					["u"] = u.username, ["xp"] = u.xp, ["a"] = AllianceOf(u), ["t"] = Trophies(u), ["aRn"] = ArmyRating(u), ["h"] = HeroJson(u)
				}
			};
		}

		[Command("game.reportUser")]
		JObject ReportUser(Request req) {
			var u = UserNamed(req.Get("user"));
			reports.Add(new JObject { ["by"] = Me(req).username, ["user"] = u.username, ["date"] = Sec(req.now) });
			return null;
		}
	}
}
