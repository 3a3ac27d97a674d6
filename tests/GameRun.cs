using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

// The program as a user starts it: the host (with the server stand-in beside it, unless the test
// names another server), fed typed commands; what it prints comes back.
public sealed class GameRun : IDisposable {
	readonly Process process;
	readonly StringBuilder output = new StringBuilder();
	public readonly string prefs;

	/// <summary>
	/// Given a folder, a run sees the prefs of an earlier one; otherwise it starts from a fresh
	/// temporary folder.
	/// </summary>
	public GameRun(string prefsFolder = null, string server = null) {
		prefs = prefsFolder ?? Directory.CreateTempSubdirectory("prefs").FullName;
		var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll")) {
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false
		};
		// The host keeps its prefs there, where tests read prefs.json.
		info.Environment["UNITY_PREFS_DIR"] = prefs;
		info.Environment["UNITY_QUIET"] = "1";
		// The same seed is used for every run.
		info.Environment["UNITY_RANDOM_SEED"] = "0";
		if (server != null) info.Environment["GAME_SERVER"] = server;
		process = Process.Start(info);
		// The handlers run on other threads, and Output takes the same lock. A null line marks the
		// stream's end.
		process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
		// Of stderr, only lines starting "Exception" are kept, marked "! ", which is what the
		// tests look for.
		process.ErrorDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("Exception")) lock (output) output.AppendLine("! " + e.Data); };
		// The handlers are attached before reading starts, so no line is lost.
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
	}

	public string Output { get { lock (output) return output.ToString(); } }

	public GameRun Do(params string[] commands) {
		foreach (var c in commands) process.StandardInput.WriteLine(c);
		process.StandardInput.Flush();
		return this;
	}

	// Waits until the output holds the text (after the given start), and gives the output from there.
	public string WaitFor(string text, int seconds = 120, int from = 0) {
		var until = DateTime.Now.AddSeconds(seconds);
		while (DateTime.Now < until) {
			var o = Output;
			// Math.Min keeps a start past the end from throwing.
			int i = o.IndexOf(text, Math.Min(from, o.Length), StringComparison.Ordinal);
			if (i >= 0) {
				// What follows the text comes in lines of its own: wait until the output is still.
				do Thread.Sleep(200); while (o.Length != (o = Output).Length);
				return o.Substring(i);
			}
			// Once the host has exited nothing more comes, so give up at once.
			if (process.HasExited) break;
			Thread.Sleep(50);
		}
		throw new TimeoutException("no '" + text + "' in:\n" + Output);
	}

	// What `show` prints now (the next command's echo marks its end).
	public string Show() {
		int from = Output.Length;
		// The echo of "wait 0" marks where show's output ends.
		Do("show", "wait 0");
		string shown = WaitFor("> wait 0", 120, from);
		// This takes the text from the start to the echo. With 100 chars before, 180 in all and 30
		// from the echo on, 50 chars come back.
		return Output.Substring(from, Output.Length - from - shown.Length);
	}

	// A returning player logs in through Options and Login, then closes what pops up on the Map
	// (news, dialogues, a level-up, an alert: "later"), front first, as a player would before doing anything else.
	public GameRun LogIn(string name, string password) {
		Do("wait 3", "tap button1", "tap settingsButton", "tap loginButton", "type usernameText " + name, "type passwordText " + password, "tap confirmButton", "wait 8");
		var closers = new Dictionary<string, string> { { "NewsItemMenu", "okButton" }, { "DialogueMenu", "button1" }, { "LevelUpMenu", "closeButton" }, { "AlertMenu", "button2" } };
		// At most eight windows, so one that keeps coming back cannot loop forever.
		for (int i = 0; i < 8; i++) {
			string shown = Show();
			// The front window is listed last.
			int front = shown.LastIndexOf("window ");
			if (front < 0) break;
			// 7 is the length of "window ".
			string window = shown.Substring(front + 7).Split('\n')[0].Trim();
			// A window with no closer is left for the test.
			if (!closers.ContainsKey(window)) break;
			Do("tap " + closers[window]);
		}
		return this;
	}

	// Runs the commands to the end of the run and gives everything it printed.
	public string Finish(params string[] commands) {
		Do(commands);
		// quit ends the host after the commands before it.
		Do("quit");
		// The timed wait does not wait for the output still in the pipes; the untimed one does.
		if (process.WaitForExit(300000)) process.WaitForExit();
		// No run may throw: an exception the game meets fails the test that met it.
		Xunit.Assert.DoesNotContain("! Exception", Output);
		return Output;
	}

	public void Dispose() {
		// Kill(true) ends the host and any processes it started.
		if (!process.HasExited) process.Kill(true);
	}
}
