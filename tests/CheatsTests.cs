using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using Xunit;

// J31 (cheat menus) and J32 (village editor, section and hex grid editor).
public class CheatsTests {
	static GameServer NewServer() {
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return new GameServer(port).Start();
	}

	// The creator the server's own data marks (Data/creators.json): name and password "maker".
	static GameRun LogIn(GameServer server, string name, params string[] closing) {
		var run = new GameRun(server: "http://127.0.0.1:" + server.port);
		run.Do("wait 3", "tap button1", "tap settingsButton", "tap loginButton", "type usernameText " + name, "type passwordText " + server.users[name].password, "tap confirmButton", "wait 5");
		return run.Do(closing);
	}

	static GameRun Redeem(GameRun run, string code) {
		return run.Do("tap merchantsButton", "tap giftCodeTab/inputElement", "type nameText " + code, "tap redeemButton", "wait 3");
	}

	static string Last(string output, string command) {
		return output.Substring(output.LastIndexOf("> " + command));
	}

	// A command as the user's client sends it, with the extra form fields given.
	static JObject Call(GameServer server, User user, string cmd, string field = "", string value = "") {
		return server.Api(new Dictionary<string, string> { ["cmd"] = cmd, [field] = value, ["username"] = user.username, ["userKey"] = GameServer.Md5(user.userKey + user.username + cmd) });
	}

	[Fact]
	public void ACreatorRedeemsTheCheatCodesAndPicksAHeroLoadout() {
		using (var server = NewServer()) {
			var maker = server.users["maker"];
			server.users["rival"] = new User { username = "rival", password = "x" };
			server.users["rival"].defences["b"] = new JObject { ["sId"] = 1, ["r"] = "b", ["l"] = 2, ["d"] = new JObject { ["p"] = new JArray(), ["s"] = new JArray() } };
			using (var run = LogIn(server, "maker", "tap button2", "tap okButton")) {
				Redeem(run, "money").Do("show money", "tap goldButton", "tap crystalButton", "tap xpButton", "tap closeButton");
				Redeem(run, "stuff").Do("tap weaponRightButton", "tap weaponInfoButton", "tap armourLeftButton", "tap armourInfoButton", "show stuff", "tap closeButton");
				Redeem(run, "quickfindb").Do("type usernameText rival", "tap searchButton", "wait 3", "show found", "tap attackButton", "wait 3", "show loadout",
					"tap levelRightButton", "show level2", "tap okButton", "show picked", "wait 35");
				string output = run.Finish();
				Assert.Contains("window CheatMenu", Last(output, "show money"));
				Assert.Contains("weaponInfoLabel: RUSTY SWORD\n  armourInfoLabel: IRON HELM", Last(output, "show stuff"));
				Assert.Contains("usernameLabel: rival", Last(output, "show found"));
				Assert.Contains("levelInfoLabel: Level 1\n  weaponInfoLabel: IRON SWORD\n  helmetInfoLabel: LEATHER CAP", Last(output, "show loadout"));
				Assert.Contains("levelInfoLabel: Level 2\n  weaponInfoLabel: IRON SWORD\n  helmetInfoLabel: IRON HELM", Last(output, "show level2"));
				Assert.DoesNotContain("window CheatLoadoutMenu", Last(output, "show picked"));
				Assert.Equal(1, (int)JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(run.prefs, "prefs.json")))["chLoId"]);
				Assert.DoesNotContain("! Exception", output);
			}
			Assert.Equal(300, maker.gold);
			Assert.Equal(105, maker.crystal);
			Assert.Equal(200, maker.xp);
			var items = maker.Part("in")["i"].Select(i => (int)i["it"]).ToList();
			Assert.Contains(401, items);
			Assert.Contains(302, items);
		}
	}

	// The gate is the server's: a plain player (the creator's data, without the mark) has the cheat codes
	// and the loadout heroes refused; a creator may use a cheat code again, a gift code only once.
	[Fact]
	public void OnlyTheCreatorsTheServerMarksGetTheCheats() {
		using (var server = NewServer()) {
			var creator = (JObject)JArray.Parse(System.IO.File.ReadAllText(GameServer.DataFile("creators.json")))[0];
			var plain = new User { username = "plain", password = "secret" };
			GameServer.TakeFullData(plain, (JObject)creator["data"]);
			server.users["plain"] = plain;
			using (var run = LogIn(server, "plain", "tap button2", "tap okButton")) {
				string output = Redeem(run, "money").Finish("show");
				Assert.Contains("window MarketMenu\n  giftCodePanel/messageLabel: THAT CODE IS NOT VALID", Last(output, "show"));
				Assert.DoesNotContain("CheatMenu", output);
			}
			Assert.Equal(GameServer.NotCreator, (int)Call(server, plain, "game.getMaxHeroes")["error"]["code"]);
			var maker = server.users["maker"];
			Func<User, string, JObject> redeem = (u, c) => Call(server, u, "game.redeemMerchantCode", "c", c);
			Assert.Equal("_money_", (string)redeem(maker, "money")["m"]);
			Assert.Equal("_money_", (string)redeem(maker, "money")["m"]);
			Assert.Null(redeem(maker, "welcome")["error"]);
			Assert.Equal(GameServer.CodeUsed, (int)redeem(maker, "welcome")["error"]["code"]);
			Assert.Equal(3, Call(server, maker, "game.getMaxHeroes")["heroes"].Count(h => (int)h["he"]["it"] == 302));
		}
	}
}
