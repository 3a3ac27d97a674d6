/*
 * Drives the game with GameRun, which runs scripted taps, typing and waits, and checks the account
 * screens' messages in the text it returns. Each test sends commands in batches through Do and
 * ends with Finish, whose output holds every screen dumped by a "show". The registration test
 * labels its dumps ("show empty", "show taken", …) so Between can tie each message to the step
 * that caused it.
 */
using Xunit;

// The account screens, and the server's refusals they show.
public class AccountTests {
	static readonly string[] toLogin = { "wait 3", "tap button1", "tap settingsButton", "tap loginButton" };

	[Fact]
	public void LoginShowsTheServersRefusal() {
		using (var run = new GameRun()) {
			run.Do(toLogin);
			// The first "show" dumps the wrong-login refusal, so the output contains both
			// refusals.
			run.Do("type usernameText Nobody", "type passwordText secret", "tap confirmButton", "wait 2", "show");
			string output = run.Finish("tap forgotPasswordButton", "type usernameText nobody@example.org", "tap confirmButton", "wait 3", "show");
			Assert.Contains("messageLabel: WRONG NAME OR PASSWORD", output);
			Assert.Contains("messageLabel: NO PLAYER HAS THAT EMAIL", output);
		}
	}

	// A new guest wins the intro mine (as BattleTests shows), which registering needs.
	static readonly string[] introMine = { "wait 3", "tap button1", "tap regionA/inputElement", "wait 2", "tap IntroMineMapIcon(Clone)/inputElement", "wait 1",
		"tap attackButton", "wait 6", "tap tapButton", "wait 8", "tap GoldMine/guardLocation", "wait 25", "tap GoldMine", "wait 50", "tap button1", "wait 20", "tap button1" };

	[Fact]
	public void ANewPlayerRegistersCompletesTheAccountLogsOutAndLogsInAgain() {
		using (var run = new GameRun()) {
			run.Do(introMine);
			// Tapping register with an unusable name should be refused before any name is taken.
			run.Do("tap settingsButton", "tap loginButton", "tap registerButton", "type usernameText !!!", "tap registerButton", "wait 4", "show empty");
			run.Do("type usernameText Alice", "tap registerButton", "wait 4", "show registered", "tap button1", "tap button1");
			run.Do("tap settingsButton", "tap loginButton", "tap completeButton", "type emailText alice-at-example", "type passwordText secret", "tap registerButton", "show bad-email");
			run.Do("tap button1", "type emailText alice@example.org", "tap registerButton", "wait 4");
			run.Do("tap settingsButton", "tap loginButton", "tap logoutButton", "wait 2", "tap closeButton");
			run.Do("tap settingsButton", "tap loginButton", "tap registerButton", "type usernameText Alice", "tap registerButton", "wait 4", "show taken", "tap closeButton");
			run.Do("tap settingsButton", "tap loginButton", "type usernameText Alice", "type passwordText wrong", "tap confirmButton", "wait 2", "show wrong");
			string output = run.Finish("type passwordText secret", "tap confirmButton", "wait 6", "tap button1", "tap settingsButton", "tap loginButton", "show");
			Assert.Contains("messageLabel: PLEASE ENTER A NAME", Between(output, "show empty", "show registered"));
			Assert.Contains("bodyLabel: Welcome back, Alice!", Between(output, "show registered", "show bad-email"));
			Assert.Contains("bodyLabel: You need to enter a valid email!", Between(output, "show bad-email", "show taken"));
			Assert.Contains("messageLabel: THAT NAME IS TAKEN", Between(output, "show taken", "show wrong"));
			// A "to" that starts with ">" makes Between stop at the final plain "show", not the
			// first match.
			Assert.Contains("messageLabel: WRONG NAME OR PASSWORD", Between(output, "show wrong", "> show\n"));
			// Only the last dump is checked for the profile, after logging in again.
			string last = output.Substring(output.LastIndexOf("> show"));
			Assert.Contains("window ProfileMenu", last);
			Assert.Contains("titleLabel: Alice", last);
			Assert.DoesNotContain("! Exception", output);
		}
	}

	/// <summary>
	/// Cuts the output from the echoed command "&gt; from" up to "&gt; to". If either is missing,
	/// IndexOf gives -1 and Substring throws, which fails the test rather than passing silently.
	/// </summary>
	static string Between(string output, string from, string to) {
		int start = output.IndexOf("> " + from);
		int end = to.StartsWith(">") ? output.LastIndexOf("> show") : output.IndexOf("> " + to);
		return output.Substring(start, end - start);
	}
}
