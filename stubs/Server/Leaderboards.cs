// Stand-in for the game's server: the leaderboards, computed from the stored users (their stats, village
// and mines) and alliances at each request, 50 a page. The asker's own trophy and army rating ranks go
// back in their stats (aR.r, aRR, eS.r) for the "My rank" labels.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	public partial class GameServer {
		public const int PageSize = 50;

		public static int AttackRankAmount(User u) { return (int?)u.Part("st")["aR"]?["a"] ?? 0; }
		public static int EventTrophies(User u) { return (int?)u.Part("st")["eS"]?["tr"] ?? 0; }

		List<User> Ranked(Func<User, int> rating) {
			return users.Values.OrderByDescending(rating).ThenByDescending(u => u.xp).ThenBy(u => u.username).ToList();
		}

		// One page of a players' board; the asker's place (1 = top) is kept in their stats under path.
		JObject PlayerBoard(Request req, Func<User, int> rating, params string[] rankPath) {
			var ranked = Ranked(rating);
			if (req.user != null && rankPath.Length > 0) {
				var stats = req.user.Part("st");
				JObject parent = stats;
				for (int i = 0; i < rankPath.Length - 1; i++) parent = parent[rankPath[i]] as JObject ?? (JObject)(parent[rankPath[i]] = new JObject());
				int place = ranked.IndexOf(req.user) + 1;
				if ((int?)parent[rankPath.Last()] != place) {
					parent[rankPath.Last()] = place;
					req.user.Changed("st");
				}
			}
			var page = ranked.Skip(Math.Max(0, req.GetInt("page")) * PageSize).Take(PageSize);
			return new JObject { ["leaderboard"] = new JArray(page.Select(u => new JObject { ["u"] = u.username, ["r"] = rating(u), ["xp"] = u.xp })) };
		}

		JObject GuildBoard(Request req, Func<User, int> rating) {
			var ranked = RankedGuilds(rating);
			int first = Math.Max(0, req.GetInt("page")) * PageSize;
			var page = ranked.Skip(first).Take(PageSize).Select((g, i) => new JObject { ["n"] = g.name, ["s"] = Score(g, rating), ["r"] = first + i + 1, ["rC"] = 0 });
			return new JObject { ["leaderboard"] = new JArray(page) };
		}

		[Command("game.trophyLeaderboard")]
		JObject TrophyLeaderboard(Request req) { return PlayerBoard(req, Trophies, "aR", "r"); }

		[Command("game.armyRatingLeaderboard")]
		JObject ArmyRatingLeaderboard(Request req) { return PlayerBoard(req, ArmyRating, "aRR"); }

		[Command("game.pvpLeaderboard")]
		JObject PvPLeaderboard(Request req) { return PlayerBoard(req, AttackRankAmount); }

		[Command("game.eventLeaderboard")]
		JObject EventLeaderboard(Request req) { return PlayerBoard(req, EventTrophies, "eS", "r"); }

		// A region's mines by their xp; players without a mine there are left out.
		[Command("game.mineLeaderboard")]
		JObject MineLeaderboard(Request req) {
			string region = req.Get("region", "a");
			var ranked = users.Values.Where(u => u.defences.ContainsKey(region)).ToDictionary(u => u, u => (int?)u.defences[region]["_xp"] ?? 0);
			var page = ranked.OrderByDescending(p => p.Value).ThenBy(p => p.Key.username).Skip(Math.Max(0, req.GetInt("page")) * PageSize).Take(PageSize);
			return new JObject { ["leaderboard"] = new JArray(page.Select(p => new JObject { ["u"] = p.Key.username, ["r"] = p.Value, ["xp"] = p.Key.xp })) };
		}

		[Command("game.alliance.leaderboard")]
		JObject AllianceLeaderboard(Request req) { return GuildBoard(req, Trophies); }

		[Command("game.alliance.armyRatingLeaderboard")]
		JObject AllianceArmyRatingLeaderboard(Request req) { return GuildBoard(req, ArmyRating); }
	}
}
