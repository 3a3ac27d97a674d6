using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using Xunit;

// Alerts, remote actions and video offers; tracking, crash logs and notifications. Each test runs
// the game against its own server stand-in, whose settings it may change, and looks at what that server got.
public class AlertsTests {
	static GameServer NewServer() {
		int port = GameServer.FreePort();
		return new GameServer(port).Start();
	}

	static string Url(GameServer server) { return "http://127.0.0.1:" + server.port; }

	// The settings' alerts of the Map scene's PositionedAlert.
	static JArray MapAlerts(GameServer server) { return (JArray)server.settings["alerts"][0]["alertDefinitions"]; }

	// The last screen the run showed.
	static string LastShow(string output) { return output.Substring(output.LastIndexOf("> show")); }

	[Fact]
	public void AnAlertFromTheSettingsShowsOnTheMapAndItsButtonRunsItsAction() {
		using (var server = NewServer()) {
			var gift = MapAlerts(server)[0];
			gift["criteria"]["level"] = 1;
			gift["buttons"][0]["actions"] = JArray.Parse("[{type:'background',payload:'http://offers.example/claim'}]");
			using (var run = new GameRun(server: Url(server))) {
				// The show is queued without a wait, and WaitFor then polls for up to 120 seconds,
				// because the alert window may only appear after that first show.
				run.Do("wait 3", "show");
				run.WaitFor("window AlertMenu");
				string shown = run.Show();
				Assert.Contains("titleLabel: A GIFT FROM THE ELDERS", shown);
				Assert.Contains("button1Label: TAKE", shown);
				Assert.Contains("button2Label: LATER", shown);
				// Finish quits the game and returns the whole output. Only its last show is
				// searched, so the alert printed earlier does not count against it.
				string output = run.Finish("tap button1", "show");
				Assert.DoesNotContain("window AlertMenu", LastShow(output));
				Assert.DoesNotContain("! Exception", output);
			}
			Assert.Contains(server.hits, h => h.host == "offers.example" && h.path == "claim");
			Assert.Contains(server.hits, h => h.host == "tracking.example" && h.form["in"] == "30");
		}
	}

	[Fact]
	public void OnlyAnAlertWhoseCriteriaHoldShowsAndNoVideoIsOnOffer() {
		using (var server = NewServer()) {
			var alerts = MapAlerts(server);
			// Of the two alerts added, the one with no criteria object must not show. The one
			// whose criteria ask for no video must show, and no WATCH A VIDEO text may appear.
			alerts.Add(JObject.Parse("{name:'noCriteria',priority:0,type:'Internal',title:'NO CRITERIA',buttons:[{text:'OK'}]}"));
			alerts.Add(JObject.Parse("{name:'noVideo',priority:3,type:'Internal',title:'NO VIDEO TODAY',criteria:{type:'VideoCriteria',videoAvailable:false},buttons:[{text:'OK'}]}"));
			using (var run = new GameRun(server: Url(server))) {
				string output = run.Finish("wait 3", "show");
				Assert.Contains("titleLabel: NO VIDEO TODAY", output);
				Assert.DoesNotContain("A GIFT FROM THE ELDERS", output);
				Assert.DoesNotContain("WATCH A VIDEO", output);
				Assert.DoesNotContain("NO CRITERIA", output);
				Assert.DoesNotContain("! Exception", output);
			}
		}
	}

	[Fact]
	public void AnAlertShowsAtMostItsCountAndNotSoonerThanTheTimeBetweenAlerts() {
		using (var server = NewServer()) {
			var gift = MapAlerts(server)[0];
			gift["criteria"]["level"] = 1;
			gift["count"] = 2;
			server.settings["timeBetweenAlerts"] = 3600;
			string prefs = Directory.CreateTempSubdirectory("prefs").FullName;
			// Each call is a whole game run on the shared prefs folder and server; it tells
			// whether the gift's title was printed.
			bool Shows() {
				using (var run = new GameRun(prefs, Url(server))) return run.Finish("wait 3", "show").Contains("A GIFT FROM THE ELDERS");
			}
			// With count 2 and a 3600-second gap, run one shows the gift and run two comes too
			// soon. Once the gap is 0, run three shows it a second time and run four does not,
			// since the count is used up.
			Assert.True(Shows());
			Assert.False(Shows());
			server.settings["timeBetweenAlerts"] = 0;
			Assert.True(Shows());
			Assert.False(Shows());
		}
	}

	[Fact]
	public void TrackingAndAnEarlierCrashReachTheServerStandIns() {
		using (var server = NewServer()) {
			string prefs = Directory.CreateTempSubdirectory("prefs").FullName;
			string crash = Path.Combine(prefs, "crashes", "1.txt");
			Directory.CreateDirectory(Path.GetDirectoryName(crash));
			File.WriteAllText(crash, "SIGSEGV in Map.Update");
			using (var run = new GameRun(prefs, Url(server))) run.Finish("wait 3");
			// Single demands exactly one tracking request to raw/plot.txt with in 2. For us and
			// se, only the lengths are fixed.
			var mapLoad = server.hits.Single(h => h.host == "tracking.example" && h.path == "raw/plot.txt" && h.form["in"] == "2");
			Assert.Equal("7", mapLoad.form["ca"]);
			Assert.Equal("0", mapLoad.form["px6"]);
			Assert.Equal(64, mapLoad.form["us"].Length);
			Assert.Equal(32, mapLoad.form["se"].Length);
			var session = server.hits.Single(h => h.host == "stats.tracking.example" && h.path == "log.txt");
			Assert.Equal("1", session.form["in"]);
			Assert.Equal(mapLoad.form["se"], session.form["se"]);
			Assert.Equal("SIGSEGV in Map.Update", (string)server.crashReports.Single()["content"]);
			Assert.False(File.Exists(crash));
		}
	}

	[Fact]
	public void ACrashReportIsKeptWhileItCannotBeSent() {
		string prefs = Directory.CreateTempSubdirectory("prefs").FullName;
		string crash = Path.Combine(prefs, "crashes", "1.txt");
		Directory.CreateDirectory(Path.GetDirectoryName(crash));
		File.WriteAllText(crash, "SIGSEGV in Map.Update");
		// Nothing answers on port 1 on loopback, so every request fails. The run ends through
		// Dispose, which kills the process, so Finish and its exception check are never reached.
		using (var run = new GameRun(prefs, "http://127.0.0.1:1")) {
			run.Do("wait 12", "show");
			run.WaitFor("window NoInternetMenu");
		}
		Assert.True(File.Exists(crash));
	}

	[Fact]
	public void AnErrorTheGameMeetsIsSentToTheServer() {
		using (var server = NewServer()) {
			server.codex["cGe"]["xpLevels"] = new JArray();
			// Finish is avoided because it fails any run whose stderr printed an exception. Show
			// only waits for one screen, and Dispose then kills the game.
			using (var run = new GameRun(server: Url(server))) run.Do("wait 3").Show();
			var error = server.loggedErrors.First();
			Assert.Equal("1.3.2", error["version"]);
			Assert.StartsWith("ArgumentOutOfRangeException", error["error"]);
			Assert.NotEmpty(error["stack"]);
		}
	}
}
