using Xunit;

// J17 battle: the intro mine a new guest wins from the Map, the location fights, and the rules they rest on.
public class BattleTests {
	[Fact]
	public void ANewGuestWinsTheIntroMineAndOwnsMineA() {
		using (var run = new GameRun()) {
			run.Do("wait 3", "tap button1", "tap regionA/inputElement", "wait 2", "tap IntroMineMapIcon(Clone)/inputElement", "wait 1", "show");
			run.WaitFor("window LocationInfoMenu");
			run.Do("tap attackButton", "wait 6", "show");
			run.WaitFor("window SelectControlMenu");
			// walk up to the mine, let its guards come, then strike the mine itself
			run.Do("tap tapButton", "wait 8", "tap GoldMine/guardLocation", "wait 25", "tap GoldMine", "wait 50", "show");
			string victory = run.WaitFor("VICTORY!");
			Assert.Contains("button1Label: REPAIR", victory);
			string output = run.Finish("tap button1", "wait 20", "show");
			string map = output.Substring(output.LastIndexOf("> show"));
			Assert.Contains("scene: Map", map);
			Assert.Contains("regionA/mineLocation/myDefenceIconPrefab(Clone)/inputElement", map);
			Assert.DoesNotContain("! Exception", output);
		}
	}
}
