using Xunit;

// J2: the account screens, and the server's refusals they show.
public class AccountTests {
	static readonly string[] toLogin = { "wait 3", "tap button1", "tap settingsButton", "tap loginButton" };

	[Fact]
	public void LoginShowsTheServersRefusal() {
		using (var run = new GameRun()) {
			run.Do(toLogin);
			run.Do("type usernameText Nobody", "type passwordText secret", "tap confirmButton", "wait 2", "show");
			string output = run.Finish("tap forgotPasswordButton", "type usernameText nobody@example.org", "tap confirmButton", "wait 3", "show");
			Assert.Contains("messageLabel: WRONG NAME OR PASSWORD", output);
			Assert.Contains("messageLabel: NO PLAYER HAS THAT EMAIL", output);
		}
	}
}
