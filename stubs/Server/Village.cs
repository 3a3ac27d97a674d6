// Stand-in for the game's server: the village commands. The village itself is the client's (o_uD3_vi);
// harvesting a plant is the server's: it gives the plant's yield into the inventory and lets the plant
// grow again for its harvest time.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	public partial class GameServer {
		public const int NotRegistered = 401, NoSuchPlant = 402, NotGrown = 403;

		[Command("game.harvestVillagePlant")]
		JObject HarvestVillagePlant(Request req) {
			if (req.user == null) throw new Refusal(NotRegistered, "Register to harvest your plants");
			int id = req.GetInt("id", -1);
			var village = req.user.Part("vi");
			var plant = (village["b"] as JArray)?.OfType<JObject>().FirstOrDefault(b => (int?)b["id"] == id);
			var info = codex["cVi"]["buildings"].FirstOrDefault(b => (int)b["id"] == id && (string)b["c"] == "Plants");
			if (plant == null || info == null) throw new Refusal(NoSuchPlant, "You have no such plant");
			int level = (int?)plant["l"] ?? -1;
			var status = plant["status"] as JObject ?? new JObject();
			int now = Sec(req.now);
			if (level < 0 || ((int?)status["end"]?["sec"] ?? 0) > now) throw new Refusal(NotGrown, "Your plant is still growing");
			var levelInfo = info["l"][level];
			foreach (var y in levelInfo["_hY"] ?? new JArray()) AddItem(req.user, (int)y["it"], (int)y["a"]);
			status["type"] = "Processing";
			status["start"] = new JObject { ["sec"] = now, ["usec"] = 0 };
			status["end"] = new JObject { ["sec"] = now + ((int?)levelInfo["_hT"] ?? 0), ["usec"] = 0 };
			plant["status"] = status;
			req.user.Changed("vi");
			req.user.Changed("in");
			// The client may have sent its village with this request: it takes the harvested one back now.
			return new JObject { ["i_uD3_vi"] = village, ["i_uD3_in"] = req.user.Part("in") };
		}

		// An item into the user's inventory: onto its stack, else into the first free slot.
		static void AddItem(User user, int itemId, int amount) {
			var inventory = user.Part("in");
			var items = inventory["i"] as JArray;
			if (items == null) inventory["i"] = items = new JArray();
			var stack = items.OfType<JObject>().FirstOrDefault(i => (int?)i["it"] == itemId);
			if (stack != null) {
				stack["a"] = ((int?)stack["a"] ?? 1) + amount;
				return;
			}
			int slot = 0;
			while (items.Any(i => (int?)i["in"] == slot)) slot++;
			items.Add(new JObject { ["in"] = slot, ["it"] = itemId, ["a"] = amount, ["d"] = 0, ["e"] = new JArray() });
		}
	}
}
