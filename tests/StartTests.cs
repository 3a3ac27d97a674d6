/*
 * Drives the game through GameRun scripts and checks the printed output: a plain start reaching
 * the Map, a start with no server answering that recovers once a ServerStandIn server appears, and
 * a server whose settings mark the game out of date.
 */
using Xunit;

// The start, the no-internet and out-of-date screens.
public class StartTests {
	[Fact]
	public void TheGameStartsAndReachesTheMap() {
		using (var run = new GameRun()) {
			string output = run.Finish("wait 3", "show");
			Assert.Contains("scene: Map", output);
			Assert.Contains("window DialogueMenu", output);
			Assert.DoesNotContain("! Exception", output);
		}
	}

	[Fact]
	public void WithoutTheServerTheGameSaysSoAndRetriesWhenItIsBack() {
		int port = ServerStandIn.GameServer.FreePort();
		using (var run = new GameRun(server: "http://127.0.0.1:" + port)) {
			run.Do("wait 3", "show");
			run.WaitFor("tap: tryAgainButton");
			Assert.Contains("window NoInternetMenu", run.Output);
			using (new ServerStandIn.GameServer(port).Start()) {
				string output = run.Finish("tap tryAgainButton", "wait 5", "show");
				// The output also holds the earlier show, so only the text after the last "> show"
				// proves the retry reached the Map.
				Assert.Contains("scene: Map", output.Substring(output.LastIndexOf("> show")));
			}
		}
	}

	[Fact]
	public void WhenTheServerSaysTheGameIsOutOfDateTheStartSaysSo() {
		int port = ServerStandIn.GameServer.FreePort();
		using (var server = new ServerStandIn.GameServer(port).Start()) {
			// The setting is made before GameRun starts, so the client sees it from its first
			// contact.
			server.settings["lowestBundleVersion"] = 999;
			using (var run = new GameRun(server: "http://127.0.0.1:" + port)) {
				Assert.Contains("window OutOfDateMenu", run.Finish("wait 3", "show"));
			}
		}
	}
}
