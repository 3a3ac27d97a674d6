// Stand-in for the game's server: the village production commands (the camp's shield). Recruiting,
// enchanting, crafting and upgrades run on the client and reach the server as its village, inventory
// and resource sub-commands with the next ping.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	public partial class GameServer {
		public const int ShieldUnknown = 301, ShieldCoolingDown = 302, NotEnoughCrystal = 303;

		// A shield for the village: costs its crystals times the camp's level, lasts its hours, and can't be
		// set again until the last one has cooled down.
		[Command("game.purchaseVillageShield")]
		JObject PurchaseVillageShield(Request req) {
			if (req.user == null) throw new Refusal(NoSuchUser, "Please log in again");
			var shield = (codex["cGe"]["villageShields"] as JArray).FirstOrDefault(s => (string)s["id"] == req.Get("shieldId"));
			if (shield == null) throw new Refusal(ShieldUnknown, "There is no such shield");
			var stats = req.user.Part("st");
			int until = (int?)stats["vSU"]?["sec"] ?? 0;
			if (Sec(req.now) - until < (int)codex["cGe"]["villageShieldCooldown"]) throw new Refusal(ShieldCoolingDown, "Your village shields are cooling down");
			var camp = (req.user.Part("vi")["b"] as JArray)?.FirstOrDefault(b => (int?)b["id"] == 3);
			int cost = (int)shield["cC"] * (((int?)camp?["l"] ?? 0) + 1);
			if (req.user.crystal < cost) throw new Refusal(NotEnoughCrystal, "You need " + cost + " crystals for this shield");
			req.user.crystal -= cost;
			stats["vSU"] = new JObject { ["sec"] = Sec(req.now) + (int)shield["t"] * 3600, ["usec"] = 0 };
			req.user.Changed("st");
			return null;
		}
	}
}
