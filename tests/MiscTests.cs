/*
 * Drives the game client through scripted taps and waits against a local game server, then checks
 * the printed screens along with the feedback, settings and user data the server and client keep.
 * Each test starts its own server on a free port. Player seeds a user before LogIn, and checks on
 * server state run after the GameRun is disposed or between two runs. Last cuts the printed output
 * at a command's echo, so each check looks at what followed that command.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using Xunit;

// Missions, and news, options, settings, help and feedback.
public class MiscTests {
	static GameServer NewServer() {
		int port = GameServer.FreePort();
		return new GameServer(port).Start();
	}

	// A returning player who owns mine "a" and whose village has its Headquarters.
	static User Player(GameServer server, string name) {
		// TakeFullData fills the village, resources and defences from the JSON. The 100 gold, 5
		// crystals and 0 xp set here are the base that the mission test's final totals build on.
		var user = new User { username = name, password = "secret", dateAdded = DateTime.UtcNow, lastUpdate = DateTime.UtcNow };
		GameServer.TakeFullData(user, JObject.Parse(@"{""village"":{""sId"":1,""b"":[{""__type"":""Freezer\\data\\village\\VillageBuildingDef"",""id"":0,""l"":0}]},
			""resources"":{""g"":100,""c"":5,""xp"":0}, ""defences"":{""d"":{""a"":{""sId"":1,""r"":""a"",""l"":0,""d"":{""p"":[],""s"":[{""id"":""Start"",""seed"":1}]}}}}}"));
		server.users[name] = user;
		return user;
	}

	static GameRun LogIn(GameServer server, string name) {
		var run = new GameRun(server: "http://127.0.0.1:" + server.port);
		// Taps through to the login form, enters the name and the password that Player sets, and
		// waits 5 seconds for the session. The returned run is still open, and the caller ends it
		// with Finish.
		return run.Do("wait 3", "tap button1", "tap settingsButton", "tap loginButton", "type usernameText " + name, "type passwordText secret", "tap confirmButton", "wait 5");
	}

	static string Last(string output, string command) {
		// Returns everything from the last echo of the command to the end of the output, so
		// Contains checks also see later screens. A command that was never echoed makes
		// LastIndexOf return -1, and Substring then throws.
		return output.Substring(output.LastIndexOf("> " + command));
	}

	[Fact]
	public void SettingsTakeEffectAndFeedbackIsSentOnlyWhenWritten() {
		using (var server = NewServer())
		using (var run = new GameRun(server: "http://127.0.0.1:" + server.port)) {
			string output = run.Finish("wait 3", "tap button1", "tap settingsButton", "tap settingsButton", "show",
				"tap soundToggleOffButton", "tap qualityToggle1Button", "wait 1", "tap closeButton",
				"tap settingsButton", "tap helpButton", "tap feedbackButton", "tap sendButton", "wait 2", "show feedback-empty",
				"type nameText The bridge is too hard", "tap sendButton", "wait 4", "show");
			Assert.Contains("versionLabel: v1.3.2-L", output);
			Assert.Contains("window FeedbackMenu", Last(output, "show feedback-empty"));
			Assert.DoesNotContain("window FeedbackMenu", Last(output, "show"));
			// Single proves that only one feedback reached the server: the send tapped with an
			// empty text field kept the menu open and sent nothing.
			var feedback = server.feedback.Single();
			Assert.Equal("The bridge is too hard", (string)feedback["f"]);
			Assert.Equal("v1.3.2-L", (string)feedback["v"]);
			// The toggles are read back from the prefs.json the client writes under its prefs
			// directory: sound off is stored as 0, and the tapped quality toggle as 1.
			var prefs = JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(run.prefs, "prefs.json")));
			Assert.Equal(0, (int)prefs["soundOn"]);
			Assert.Equal(1, (int)prefs["quality"]);
			Assert.DoesNotContain("! Exception", output);
		}
	}

	[Fact]
	public void MissionsAreCompletedStartedAndCollectedAndTheRewardsReachTheServer() {
		using (var server = NewServer()) {
			var user = Player(server, "quester");
			using (var run = LogIn(server, "quester")) {
				string output = run.Finish("tap okButton", "tap button1", "tap okButton", "tap questsButton", "wait 1", "show list",
					"tap itemPrefab(Clone)/inputElement#1", "wait 1", "tap completeButton", "wait 1", "show quest-complete", "wait 3",
					"tap itemPrefab(Clone)/inputElement#6", "wait 1", "show timed", "tap completeButton", "wait 1", "show started",
					"tap completeButton", "wait 4", "show collected", "tap closeButton", "wait 35");
				string list = Last(output, "show list");
				Assert.Contains("Build a Headquarters\n  itemContainer/itemPrefab(Clone)/statusLabel: COMPLETE!", list);
				Assert.Contains("Clear the Bandit Camp\n  itemContainer/itemPrefab(Clone)/statusLabel: NEW!", list);
				Assert.Contains("Scout the Woods\n  itemContainer/itemPrefab(Clone)/statusLabel: READY!", list);
				Assert.Contains("bodyLabel: QUEST COMPLETE!", Last(output, "show quest-complete"));
				Assert.Contains("completeButtonLabel: START", Last(output, "show timed"));
				Assert.Contains("completeButtonLabel: COLLECT", Last(output, "show started"));
				Assert.DoesNotContain("Scout the Woods", Last(output, "show collected"));
				Assert.DoesNotContain("! Exception", output);
			}
			// Gold 20 + 15, crystal 1, xp 10 + 5 as sub-commands; the potion and the sap in the inventory; both missions done.
			Assert.Equal(135, user.gold);
			// Player starts the user at 100 gold and 5 crystals, so 100 + 20 + 15 = 135 and 5 + 1
			// = 6.
			Assert.Equal(6, user.crystal);
			Assert.Equal(15, user.xp);
			var items = user.Part("in")["i"].ToDictionary(i => (int)i["it"], i => (int)i["a"]);
			Assert.Equal(1, items[650]);
			Assert.Equal(2, items[600]);
			// OrderBy makes the check independent of the order in which the server keeps completed
			// mission ids.
			Assert.Equal(new[] { 2, 10 }, user.Part("mi")["mC"].Select(t => (int)t).OrderBy(i => i));
			// The next session reads the missions back: the sap brought makes "Bring Holmwood Sap" complete.
			using (var run = LogIn(server, "quester")) {
				string output = run.Finish("tap questsButton", "wait 1", "show");
				string list = Last(output, "show");
				Assert.DoesNotContain("! Exception", output);
				Assert.Contains("Bring Holmwood Sap\n  itemContainer/itemPrefab(Clone)/statusLabel: COMPLETE!", list);
				Assert.DoesNotContain("Scout the Woods", list);
				Assert.DoesNotContain("Build a Headquarters", list);
			}
		}
	}

	[Fact]
	public void OnlyUnreadUnexpiredNewsWhoseRequirementsHoldPopsUp() {
		using (var server = NewServer()) {
			Player(server, "reader");
			using (var run = LogIn(server, "reader")) {
				string output = run.Finish("show", "wait 35");
				// The news has to be on screen at the first show, right after login and before any
				// tap is made.
				string shown = Last(output, "show");
				Assert.Contains("window NewsItemMenu", shown);
				Assert.Contains("titleLabel: Village news", shown);
				Assert.Contains("linkLabel: http://news.example/market", shown);
				Assert.DoesNotContain("Welcome", shown);
				Assert.DoesNotContain("Armoury news", shown);
			}
			// A second session for the same player on the same server opens no news window, so the
			// item read in the first session does not pop up again.
			using (var run = LogIn(server, "reader")) {
				Assert.DoesNotContain("window NewsItemMenu", Last(run.Finish("show"), "show"));
			}
		}
	}
}
