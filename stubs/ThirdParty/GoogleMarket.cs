// Stand-in for the game's Google Play billing plug-in (Java class com.renrorel.market.Market): it answers
// StoreManagerGoogle through UnitySendMessage as the plug-in does. Billing is supported and the product
// list comes with prices; a purchase is never paid (ExternalOnPurchaseFailed), unless a test itself sets
// AnswerPaid. A paid purchase carries a receipt signed with the store's key, which the server checks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;

[AndroidPlugin("com.renrorel.market.Market")]
public static class GoogleMarket {
	const string Receiver = "StoreManagerGoogle";
	// The key Google signs receipts with; the server stand-in checks receipts against it.
	public const string SigningKey = "store stand-in signing key";

	// Only a test sets this: then the next purchases are paid.
	public static bool AnswerPaid;

	static readonly Dictionary<string, decimal> prices = new Dictionary<string, decimal> {
		{ "com.renrorel.velrira.crystals1", 0.99m }, { "com.renrorel.velrira.crystals2", 1.99m }, { "com.renrorel.velrira.crystals3", 4.99m },
		{ "com.renrorel.velrira.crystals4", 9.99m }, { "com.renrorel.velrira.crystals5", 19.99m }, { "com.renrorel.velrira.crystals6", 49.99m },
		{ "com.renrorel.velrira.ally1", 1.99m }, { "com.renrorel.velrira.ally2", 4.99m }, { "com.renrorel.velrira.ally999", 9.99m }
	};
	static string[] productIds = new string[0];
	static int orders;

	public static void Init(string publicKey, string[] managed, string[] all, bool debug) {
		productIds = all;
		UnityPlayer.UnitySendMessage(Receiver, "ExternalOnBillingSupported", new JsonObject { ["supported"] = true }.ToJsonString());
	}

	public static void GetInventory() {
		var products = new JsonArray(productIds.Where(prices.ContainsKey).Select(id => (JsonNode)new JsonObject {
			["id"] = id,
			["price"] = prices[id].ToString(System.Globalization.CultureInfo.InvariantCulture),
			["price_amount_micros"] = ((long)(prices[id] * 1000000)).ToString(),
			["currencyCode"] = "EUR",
			["currencySymbol"] = "€",
			["formattedPrice"] = "€" + prices[id].ToString(System.Globalization.CultureInfo.InvariantCulture)
		}).ToArray());
		UnityPlayer.UnitySendMessage(Receiver, "ExternalOnInventoryResponse", new JsonObject { ["purchases"] = new JsonArray(), ["products"] = products }.ToJsonString());
	}

	public static bool Purchase(string productId) {
		if (AnswerPaid) {
			UnityPlayer.UnitySendMessage(Receiver, "ExternalOnPurchaseSuccess", new JsonObject { ["purchase"] = PaidPurchase(productId) }.ToJsonString());
		}
		else {
			var unpaid = new JsonObject { ["signedData"] = new JsonObject { ["productId"] = productId, ["purchaseState"] = 1 }.ToJsonString() };
			UnityPlayer.UnitySendMessage(Receiver, "ExternalOnPurchaseFailed", new JsonObject { ["purchase"] = unpaid, ["error"] = "Payment declined" }.ToJsonString());
		}
		return true;
	}

	// The purchase the store hands over once paid: the signed order data and its signature.
	public static JsonObject PaidPurchase(string productId) {
		string data = new JsonObject {
			["orderId"] = "GPA.0000-" + (++orders) + "-" + Guid.NewGuid().ToString("N").Substring(0, 8),
			["packageName"] = "com.renrorel.velrira",
			["productId"] = productId,
			["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
			["purchaseState"] = 0,
			["purchaseToken"] = Guid.NewGuid().ToString("N")
		}.ToJsonString();
		return new JsonObject { ["signedData"] = data, ["signature"] = Sign(data) };
	}

	public static string Sign(string data) {
		using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(SigningKey))) return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
	}

	public static void Dispose() { }
}
