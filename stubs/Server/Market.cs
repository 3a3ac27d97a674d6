// Stand-in for the game's server: gift codes, gift packs, the alliance's market buys, store purchases
// (credited only for a receipt the store signed, once) and the current promotion carried by every answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	public partial class GameServer {
		public const int BadCode = 301, CodeUsed = 302, NoSuchPack = 303;
		// The key the store signs receipts with (the store stand-in's GoogleMarket.SigningKey).
		const string StoreSigningKey = "store stand-in signing key";

		// Gift codes: the gold each gives, once per player. Creators also get the codes that open the cheat windows.
		public readonly Dictionary<string, int> giftCodes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) { { "WELCOME", 50 } };
		static readonly string[] creatorCodes = { "money", "stuff", "quickfinda", "quickfindb" };
		readonly Dictionary<User, HashSet<string>> usedCodes = new Dictionary<User, HashSet<string>>();
		// What a gift pack may hold: gold, then one of the goods.
		static readonly Dictionary<int, int[]> packGoods = new Dictionary<int, int[]> { { 120, new[] { 650, 600, 601, 605 } }, { 121, new[] { 600, 605 } } };
		readonly HashSet<string> redeemedOrders = new HashSet<string>();
		readonly Dictionary<User, JArray> pendingMessages = new Dictionary<User, JArray>();

		// The current promotion {b: button state, t: None|DPC, m: message, u: url}; null for none.
		public JObject promo = new JObject { ["b"] = 1, ["t"] = "None", ["m"] = "Spring festival! Visit the market for new gear.", ["u"] = "" };

		[Command("game.redeemMerchantCode")]
		JObject RedeemMerchantCode(Request req) {
			string code = req.Get("c").Trim();
			if (req.user.creatorPrivilege > 0 && creatorCodes.Contains(code)) return new JObject { ["m"] = "_" + code + "_" };
			int gold;
			if (!giftCodes.TryGetValue(code, out gold)) throw new Refusal(BadCode, "That code is not valid");
			HashSet<string> used;
			if (!usedCodes.TryGetValue(req.user, out used)) usedCodes[req.user] = used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			if (!used.Add(code)) throw new Refusal(CodeUsed, "You have already used that code");
			req.user.gold += gold;
			return new JObject { ["m"] = "Gift code accepted: +" + gold + " Gold!" };
		}

		[Command("game.redeemGiftPack")]
		JObject RedeemGiftPack(Request req) {
			int[] goods;
			if (!packGoods.TryGetValue(req.GetInt("t"), out goods)) throw new Refusal(NoSuchPack, "That is not a gift pack");
			var random = new Random(req.GetInt("s"));
			return new JObject {
				["i"] = new JArray(
					new JObject { ["in"] = -1, ["it"] = 100, ["a"] = 10 * random.Next(2, 6), ["d"] = 0 },
					new JObject { ["in"] = -1, ["it"] = goods[random.Next(goods.Length)], ["a"] = random.Next(1, 3), ["d"] = 0 })
			};
		}

		// A store purchase: valid, and crystals credited, only for a crystal product whose receipt the store
		// signed and that was not redeemed before.
		[Command("common.iap.purchase")]
		JObject Purchase(Request req) {
			string type = req.Get("type");
			var offer = codex["cGe"]?["crystalPurchases"]?.FirstOrDefault(p => (string)p["id"] == type);
			JObject receipt = null;
			try { receipt = JObject.Parse(req.Get("receipt")); } catch (Exception) { }
			string data = (string)receipt?["signedData"];
			JObject order = null;
			try { order = JObject.Parse(data); } catch (Exception) { }
			bool valid = offer != null && order != null && (string)receipt["signature"] == Sign(data) && (string)order["productId"] == type
				&& (int?)order["purchaseState"] == 0 && redeemedOrders.Add((string)order["orderId"] ?? "");
			if (!valid) return new JObject { ["valid"] = false };
			bool onOffer = (int?)offer["oE"] > Sec(req.now);
			int amount = (int)(onOffer ? offer["oA"] : offer["ai"]);
			req.user.crystal += amount;
			Message(req.user, new JObject { ["d"] = new JObject { ["sec"] = Sec(req.now), ["usec"] = 0 }, ["t"] = "CrystalPurchase", ["pI"] = type, ["pA"] = amount });
			return new JObject { ["valid"] = true };
		}

		static string Sign(string data) {
			using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(StoreSigningKey))) return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data ?? "")));
		}

		void Message(User user, JObject message) {
			JArray messages;
			if (!pendingMessages.TryGetValue(user, out messages)) pendingMessages[user] = messages = new JArray();
			messages.Add(message);
		}

		// What every answer carries: the promotion, and the user's messages not yet delivered.
		void GiveMarket(Request req) {
			if (promo != null) req.answer["promo"] = promo;
			JArray messages;
			if (req.user == null || req.answer["error"] != null || !pendingMessages.TryGetValue(req.user, out messages)) return;
			req.answer["i_dMsgs"] = messages;
			pendingMessages.Remove(req.user);
		}
	}
}
