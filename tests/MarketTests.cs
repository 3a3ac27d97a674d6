/*
 * Tests play an existing player through a game client against a GameServer running in the same
 * process, then read the User object the server keeps to check what was credited or spent. Server
 * builds and starts the server, can add a Soldier to the price of the codex's first market item,
 * seeds the player with TakeFullData and registers them; LogIn then opens a client session as that
 * player. After slices the client's output so assertions look at what followed one command. Send
 * calls the server API directly with a computed userKey, skipping the client. Server must run
 * before LogIn, and server-side asserts come after Finish.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using Xunit;

// The market, store purchases and gift codes, and the daily rewards and promotions, played by an existing
// player who logs in; the server stand-in runs in the test, so the test can see what it keeps.
public class MarketTests {
	/// <summary>
	/// gold, crystal and xp go into the player's resources; caps adds that many inventory entries
	/// of item type 300, indexed 0 to caps−1, so caps 19 fills 19 entries and caps 0 leaves the
	/// array empty.
	/// </summary>
	static GameServer Server(out User user, int gold, int crystal, int xp = 0, int caps = 0, bool unitCost = false) {
		int port = GameServer.FreePort();
		var server = new GameServer(port).Start();
		// With unitCost set, the first market item also costs one Soldier, which is why the
		// purchase test later finds the Camp emptied.
		if (unitCost) ((JArray)server.codex["cMa"]["items"][0]["c"]).Add(JObject.Parse("{t:'Unit',tt:'Soldier',a:1}"));
		user = new User { username = "merchant", password = "pw", email = "m@example.com" };
		// The Camp (building id 3) holds one Soldier, the only troop a Soldier-priced purchase can
		// take.
		GameServer.TakeFullData(user, JObject.Parse(@"{'profile':{'sId':1},'inventory':{'sId':1,'i':[" + string.Join(",", System.Linq.Enumerable.Range(0, caps).Select(i => "{'in':" + i + ",'it':300,'a':1}")) + @"]},'missions':{'sId':1,'mC':[2,3],'aM':[]},
			'village':{'sId':1,'b':[{'__type':'Freezer\\data\\village\\VillageBuildingDef','id':0,'l':0,'lNL':0,'status':{'type':'Idle'}},
				{'__type':'Freezer\\data\\village\\TrainingCampDef','id':3,'l':0,'lNL':0,'status':{'type':'Idle'},
				'heldIndTroops':[{'__type':'Freezer\\data\\units\\UnitIndDef','uT':'Soldier','id':1,'n':'Bo','l':1}]}]},
			'defences':{'d':{'a':{'sId':1,'fT':'NORMAL','r':'a','l':0,'d':{'p':[],'s':[{'id':'Start','seed':1}]}}}},
			'resources':{'g':" + gold + ",'c':" + crystal + ",'xp':" + xp + "}}"));
		// The server finds the player by username, which must match the name LogIn uses.
		server.users[user.username] = user;
		return server;
	}

	static GameRun LogIn(GameServer server) {
		var run = new GameRun(server: "http://127.0.0.1:" + server.port);
		return run.LogIn("merchant", "pw");
	}

	/// <summary>
	/// Starts at the first "&gt; command" after the last "&gt; wait 0", or at the first one
	/// anywhere if there is none; everything after that point is kept, so later commands' output
	/// can also match. If the command never appears, IndexOf gives −1 and Substring throws.
	/// </summary>
	static string After(string output, string command) {
		return output.Substring(output.LastIndexOf("> wait 0") >= 0 ? output.IndexOf("> " + command, output.LastIndexOf("> wait 0")) : output.IndexOf("> " + command));
	}

	[Fact]
	public void APlayerBuysWithGoldRedeemsGiftCodesAndOpensTheMarketFromTopInfo() {
		User user;
		using (var server = Server(out user, 100, 12, unitCost: true))
		using (var run = LogIn(server)) {
			string output = run.Finish("tap merchantsButton", "tap itemPrefab(Clone)/purchaseButton/inputElement#1", "show", "wait 2",
				"tap gearTab/inputElement", "tap itemPrefab(Clone)/purchaseButton/inputElement#1", "show", "wait 2",
				"tap giftCodeTab/inputElement", "type nameText WELCOME", "tap redeemButton", "wait 2", "show",
				"type nameText NOSUCHCODE", "tap redeemButton", "wait 2", "show",
				"tap closeButton", "tap topInfo/crystalButton", "show");
			Assert.Contains("ITEM PURCHASED!", After(output, "tap itemPrefab(Clone)/purchaseButton/inputElement#1"));
			Assert.Contains("titleLabel: LEATHER TUNIC", output);
			Assert.Contains("messageLabel: Gift code accepted: +50 Gold!", output);
			Assert.Contains("messageLabel: THAT CODE IS NOT VALID", After(output, "type nameText NOSUCHCODE"));
			Assert.Contains("crystalButton1/costLabel: €0.99", After(output, "tap topInfo/crystalButton"));
			Assert.DoesNotContain("! nothing named", output);
			// the gift code's request carried the buys: 15 and 40 gold spent, 50 given
			Assert.Equal(95, user.gold);
			// Compact JSON lets the bought item types (650 and 301) be matched as plain text.
			Assert.Contains("\"it\":650", user.parts["in"].ToString(Newtonsoft.Json.Formatting.None));
			Assert.Contains("\"it\":301", user.parts["in"].ToString(Newtonsoft.Json.Formatting.None));
			// the potion's price held a Soldier too, who left the camp
			Assert.Empty(user.parts["vi"]["b"].Single(b => (int)b["id"] == 3)["heldIndTroops"]);
		}
	}

	[Fact]
	public void TheStoreAnswersUnpaidAndNoCrystalsAreCredited() {
		User user;
		using (var server = Server(out user, 100, 3))
		using (var run = LogIn(server)) {
			// The store is tapped while it answers unpaid; the later gift code is a fresh request
			// that would carry any credited crystals, yet the count stays at 3.
			string output = run.Finish("tap topInfo/crystalButton", "tap crystalButton1/inputElement", "wait 3",
				"tap giftCodeTab/inputElement", "type nameText WELCOME", "tap redeemButton", "wait 2", "show");
			Assert.Contains("Gift code accepted", output);
			Assert.Equal(3, user.crystal);
			// An empty purchase cache in the client's saved prefs means no purchase was left
			// waiting to be credited.
			var prefs = JObject.Parse(File.ReadAllText(Path.Combine(run.prefs, "prefs.json")));
			Assert.Equal("{\"all\":[]}", (string)prefs["SpacePurchaseCache"]);
		}
	}

	/// <summary>
	/// Writes cmd, username and userKey (MD5 of the user's key, username and cmd) into the caller's
	/// dictionary, then calls the server's API handler and returns its JSON answer.
	/// </summary>
	JObject Send(GameServer server, User user, string cmd, Dictionary<string, string> form) {
		form["cmd"] = cmd;
		form["username"] = user.username;
		form["userKey"] = GameServer.Md5(user.userKey + user.username + cmd);
		return server.Api(form);
	}

	[Fact]
	public void OnlyAReceiptThePaidStoreSignedCreditsCrystalsOnce() {
		User user;
		using (var server = Server(out user, 100, 3))
		using (var run = LogIn(server)) {
			run.Do("show");
			run.WaitFor("scene: Map");
			string id = "com.renrorel.velrira.crystals1";
			// AnswerPaid is static and shared, so it is switched on only to obtain a paid receipt
			// and switched straight back off.
			GoogleMarket.AnswerPaid = true;
			string receipt = GoogleMarket.PaidPurchase(id).ToJsonString();
			GoogleMarket.AnswerPaid = false;
			var forged = JObject.Parse(receipt);
			forged["signature"] = "forged";
			// A receipt with a changed signature, a missing receipt and a real receipt sent for a
			// different product are all refused, leaving crystals at 3.
			Assert.False((bool)Send(server, user, "common.iap.purchase", new Dictionary<string, string> { ["type"] = id, ["receipt"] = forged.ToString() })["valid"]);
			Assert.False((bool)Send(server, user, "common.iap.purchase", new Dictionary<string, string> { ["type"] = id, ["receipt"] = "NoReceipt" })["valid"]);
			Assert.False((bool)Send(server, user, "common.iap.purchase", new Dictionary<string, string> { ["type"] = "com.renrorel.velrira.crystals2", ["receipt"] = receipt })["valid"]);
			Assert.Equal(3, user.crystal);
			var paid = Send(server, user, "common.iap.purchase", new Dictionary<string, string> { ["type"] = id, ["receipt"] = receipt });
			Assert.True((bool)paid["valid"]);
			// The credit comes back as a message whose pA is 10, taking crystals from 3 to 13.
			Assert.Equal(10, (int)paid["i_dMsgs"][0]["pA"]);
			// The same valid receipt a second time is refused, so crystals stay at 13.
			Assert.False((bool)Send(server, user, "common.iap.purchase", new Dictionary<string, string> { ["type"] = id, ["receipt"] = receipt })["valid"]);
			Assert.Equal(13, user.crystal);
			// the player's next request brings the credited crystals: the Iron Sword (10 crystals) is now bought
			string output = run.Finish("tap merchantsButton", "tap giftCodeTab/inputElement", "type nameText WELCOME", "tap redeemButton", "wait 2",
				"tap gearTab/inputElement", "tap itemPrefab(Clone)/purchaseButton/inputElement#2", "show");
			// The second gear item costs 10 crystals, which the 13 now cover.
			Assert.Contains("ITEM PURCHASED!", After(output, "tap itemPrefab(Clone)/purchaseButton/inputElement#2"));
		}
	}

	[Fact]
	public void TheMarketsChecksOfferGoldForCrystalsAskForCrystalsAndRefuseUnmetRequirementsAndAFullInventory() {
		User user;
		// 19 of the 20 slots are taken: the potion takes the last
		using (var server = Server(out user, 10, 3, caps: 19))
		using (var run = LogIn(server)) {
			string output = run.Finish("tap merchantsButton", "tap itemPrefab(Clone)/purchaseButton/inputElement#1", "show", "tap buyButton", "show", "wait 2",
				"tap gearTab/inputElement", "tap itemPrefab(Clone)/purchaseButton/inputElement#2", "show", "tap crystalButton1/inputElement", "wait 2", "show",
				"tap closeButton", "tap itemPrefab(Clone)/purchaseButton/inputElement#3", "show",
				"tap button1", "tap giftCodeTab/inputElement", "type nameText WELCOME", "tap redeemButton", "wait 2",
				"tap plantsTab/inputElement", "tap itemPrefab(Clone)/purchaseButton/inputElement#1", "show");
			// The first item costs more gold than the 10 held, so the offer trades crystals for
			// gold: 1 crystal for 5.
			Assert.Contains("goldAmount/mainLabel: 5", After(output, "tap itemPrefab(Clone)/purchaseButton/inputElement#1"));
			Assert.Contains("ITEM PURCHASED!", After(output, "tap buyButton"));
			// After 1 of 3 crystals went on gold, 2 remain against the sword's 10: 10 − 2 = 8
			// more.
			Assert.Contains("You need 8 more Crystals to buy a Iron Sword", After(output, "tap itemPrefab(Clone)/purchaseButton/inputElement#2"));
			Assert.Contains("window NotEnoughCrystal2Menu", After(output, "tap crystalButton1/inputElement"));
			// The third gear item has an unmet requirement.
			Assert.Contains("titleLabel: NOT YET!", After(output, "tap itemPrefab(Clone)/purchaseButton/inputElement#3"));
			// The earlier potion took the 20th slot, so a plant has no room.
			Assert.Contains("titleLabel: NO ROOM!", After(output, "tap plantsTab/inputElement"));
			// 1 crystal bought 5 gold, the potion took 15, the gift code gave 50
			Assert.Equal(2, user.crystal);
			Assert.Equal(50, user.gold);
		}
	}

	[Fact]
	public void CheatCodesAnswerOnlyCreatorsAndAGiftCodeServesOnce() {
		User user;
		using (var server = Server(out user, 0, 0)) {
			var code = new Dictionary<string, string> { ["c"] = "money" };
			// No client here: requests go straight to the server; "money" is refused with BadCode
			// while creatorPrivilege is unset.
			Assert.Equal(GameServer.BadCode, (int)Send(server, user, "game.redeemMerchantCode", code)["error"]["code"]);
			user.creatorPrivilege = 1;
			// With creatorPrivilege 1 the same code answers "_money_".
			Assert.Equal("_money_", (string)Send(server, user, "game.redeemMerchantCode", code)["m"]);
			Assert.NotNull(Send(server, user, "game.redeemMerchantCode", new Dictionary<string, string> { ["c"] = "welcome" })["m"]);
			// "welcome" then "WELCOME" count as one code, so matching ignores case and a second
			// redemption gets CodeUsed.
			Assert.Equal(GameServer.CodeUsed, (int)Send(server, user, "game.redeemMerchantCode", new Dictionary<string, string> { ["c"] = "WELCOME" })["error"]["code"]);
			// Gold started at 0 and ends at 50.
			Assert.Equal(50, user.gold);
		}
	}

	[Fact]
	public void APlayerCollectsTheDailyCrystalsAndCrateThenWaitsForTheCooldownAndReadsThePromotion() {
		User user;
		// The third argument is xp 300, which the final comment ties to level 3.
		using (var server = Server(out user, 100, 3, 300))
		using (var run = LogIn(server)) {
			string output = run.Finish("tap dailyCrystalRewardButton/inputElement", "show", "tap collectButton",
				"tap dailyCrystalRewardButton/inputElement", "show", "tap openButton", "wait 3", "show", "tap okButton",
				"tap dailyCrystalRewardButton/inputElement", "show", "tap openButton", "tap closeButton",
				"tap currentPromoInfo/inputElement", "show");
			// The first daily tap offers 1 crystal; a later tap shows the crate, then the
			// cooldown.
			Assert.Contains("crystalLabel: 1", After(output, "tap dailyCrystalRewardButton/inputElement"));
			Assert.Contains("subLabel: Gift Pack", After(output, "tap collectButton"));
			Assert.Contains("window RedeemGiftPackResultMenu", After(output, "tap openButton"));
			Assert.Contains("resourceAmountLabel:", After(output, "wait 3"));
			// The first OK tap follows the crate's result, so what comes after it is the cooldown
			// view.
			string cooldown = After(output, "tap okButton");
			Assert.Contains("subLabel: Come back soon!", cooldown);
			Assert.DoesNotContain("window DailyCrystalRewardMenu", cooldown);
			Assert.Contains("bodyLabel: Spring festival!", After(output, "tap currentPromoInfo/inputElement"));
			// Exceptions are checked only from the first daily-reward tap on; output before it is
			// not checked.
			Assert.DoesNotContain("! Exception", output.Substring(output.IndexOf("> tap dailyCrystalRewardButton")));
			// the crate's request carried the collected crystal (and level 3's 2)
			Assert.Equal(6, user.crystal);
		}
	}
}
