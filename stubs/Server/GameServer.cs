// Stand-in for the game's servers, which these machines lack: a plain HTTP server on 127.0.0.1 that
// answers each command the client sends (the form field "cmd") with the JSON fields the client reads
// back, computed from what the client sent and what earlier requests stored in memory. Every address
// the game names arrives here as /<original host>/<path> (see the engine stand-in's WWW): the game's
// API, its settings service, the receipt checker, and the tracking and push services.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class CommandAttribute : Attribute {
		public readonly string name;
		public CommandAttribute(string name) { this.name = name; }
	}

	// A refusal the client shows: it arrives as the answer's "error" {code, desc}.
	public class Refusal : Exception {
		public readonly int code;
		public Refusal(int code, string desc) : base(desc) { this.code = code; }
	}

	public class Request {
		public string cmd;
		public Dictionary<string, string> form;
		public User user;
		public DateTime now;
		public JObject answer = new JObject();

		public string Get(string key, string fallback = "") {
			string v;
			return form.TryGetValue(key, out v) ? v : fallback;
		}

		public int GetInt(string key, int fallback = 0) {
			int v;
			return int.TryParse(Get(key), out v) ? v : fallback;
		}

		public JToken GetJson(string key) {
			var text = Get(key, null);
			if (string.IsNullOrEmpty(text)) return null;
			try { return JToken.Parse(text); } catch (Exception) { return null; }
		}
	}

	public partial class GameServer : IDisposable {
		// Codes the client acts on (DravaRel.GameClient): 996 = no such user (it logs out), 997 = out of date, 999 = offline.
		public const int NoSuchUser = 996, OutOfDate = 997, Offline = 999;

		readonly HttpListener listener = new HttpListener();
		readonly Func<DateTime> clock;
		readonly Dictionary<string, Func<Request, JObject>> commands = new Dictionary<string, Func<Request, JObject>>();
		readonly object gate = new object();
		public readonly Dictionary<string, User> users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
		public readonly JObject codex;
		public readonly JObject settings;
		public readonly int port;

		public GameServer(int port, Func<DateTime> clock = null) {
			this.port = port;
			this.clock = clock ?? (() => DateTime.UtcNow);
			codex = JObject.Parse(File.ReadAllText(DataFile("codex.json")));
			settings = JObject.Parse(File.ReadAllText(DataFile("settings.json")));
			foreach (var m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				foreach (CommandAttribute c in m.GetCustomAttributes(typeof(CommandAttribute), false)) {
					var method = m;
					commands[c.name] = r => (JObject)method.Invoke(this, new object[] { r });
				}
			}
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		// A port no one listens on now, for a server of its own.
		public static int FreePort() {
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public static string DataFile(string name) {
			return Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "Data", name);
		}

		// The server's clock, never behind the game's: a game runs its time faster than the wall clock and
		// sends it with each request (X-Game-Clock), so its timers and the server's agree.
		// A game that starts behind the server's clock (another ran ahead) keeps that lag, and goes on from it.
		DateTime gameClock = DateTime.MinValue;
		readonly Dictionary<string, TimeSpan> lags = new Dictionary<string, TimeSpan>();
		public DateTime Now { get { var c = clock(); return c > gameClock ? c : gameClock; } }

		public static int Sec(DateTime t) {
			return (int)(t - new DateTime(1970, 1, 1)).TotalSeconds;
		}

		public GameServer Start() {
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "server stand-in" }.Start();
			return this;
		}

		public void Dispose() {
			try { listener.Stop(); listener.Close(); } catch (Exception) { }
		}

		void Serve() {
			while (listener.IsListening) {
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
			}
		}

		void Answer(HttpListenerContext ctx) {
			string body;
			using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			var form = ReadForm(body);
			foreach (var q in ReadForm(ctx.Request.Url.Query.TrimStart('?'))) form[q.Key] = q.Value;
			string[] path = ctx.Request.Url.AbsolutePath.Trim('/').Split('/');
			JObject answer;
			long sent;
			lock (gate) {
				if (long.TryParse(ctx.Request.Headers["X-Game-Clock"], out sent)) {
					var sentClock = new DateTime(1970, 1, 1).AddSeconds(sent);
					TimeSpan lag;
					string run = ctx.Request.Headers["X-Game-Run"] ?? "";
					if (!lags.TryGetValue(run, out lag)) lags[run] = lag = gameClock > sentClock ? gameClock - sentClock : TimeSpan.Zero;
					if (sentClock + lag > gameClock) gameClock = sentClock + lag;
				}
				answer = Route(path[0], path.Skip(1).ToArray(), form);
			}
			var bytes = Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None));
			ctx.Response.ContentType = "application/json";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		static Dictionary<string, string> ReadForm(string body) {
			var form = new Dictionary<string, string>();
			foreach (var pair in body.Split('&')) {
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
				string value = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
				form[key] = value;
			}
			return form;
		}

		// The service an address names: its host decides.
		JObject Route(string host, string[] rest, Dictionary<string, string> form) {
			if (host.StartsWith("settings.")) return settings;
			// Every receipt is refused here with 403, valid or not, unlike a receipt checker,
			// which accepts valid receipts.
			if (host.StartsWith("receipts.")) return Error(new Refusal(403, "Receipt not valid"));
			if (host.Contains("api.")) return Api(form);
			return Service(host, rest, form);
		}

		static JObject Error(Refusal r) {
			return new JObject { ["error"] = new JObject { ["code"] = r.code, ["desc"] = r.Message } };
		}

		// A command to the game's API: who sends it, what its user data says, then the command itself.
		public JObject Api(Dictionary<string, string> form) {
			var req = new Request { form = form, now = Now };
			req.cmd = req.Get("cmd");
			req.answer["cmdId"] = req.GetInt("cmdId");
			req.answer["serverTime"] = new JObject { ["sec"] = Sec(req.now), ["usec"] = 0 };
			try {
				// The server's own settings: an offline message closes the API; a build below the lowest version is out of date.
				if (!string.IsNullOrEmpty((string)settings["offlineMessage"])) throw new Refusal(Offline, (string)settings["offlineMessage"]);
				if (req.GetInt("bV", int.MaxValue) < ((int?)settings["lowestBundleVersion"] ?? 0)) throw new Refusal(OutOfDate, "Please update the game");
				string username = req.Get("username");
				if (req.form.ContainsKey("userKey")) {
					User user;
					if (!users.TryGetValue(username, out user) || req.Get("userKey") != Md5(user.userKey + user.username + req.cmd)) {
						throw new Refusal(NoSuchUser, "Please log in again");
					}
					req.user = user;
					TakeUserData(req);
				}
				Func<Request, JObject> command;
				if (!commands.TryGetValue(req.cmd, out command)) throw new Refusal(404, "Unknown command " + req.cmd);
				var extra = command(req);
				if (extra != null) foreach (var p in extra.Properties()) req.answer[p.Name] = p.Value;
				GiveUserData(req);
				GiveAlliance(req);
				GiveCodex(req);
				GiveMarket(req);
			}
			catch (TargetInvocationException e) when (e.InnerException is Refusal) {
				foreach (var p in Error((Refusal)e.InnerException).Properties()) req.answer[p.Name] = p.Value;
			}
			catch (Refusal r) {
				foreach (var p in Error(r).Properties()) req.answer[p.Name] = p.Value;
			}
			return req.answer;
		}

		public static string Md5(string text) {
			using (var md5 = System.Security.Cryptography.MD5.Create()) {
				return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
			}
		}

		// The codex parts the client has an older version of.
		void GiveCodex(Request req) {
			foreach (var part in codex.Properties()) {
				int version = part.Value["version"] != null ? (int)part.Value["version"] : 0;
				if (req.GetInt(part.Name + "V", -1) != version) req.answer[part.Name] = part.Value;
			}
		}

		public static void Main(string[] args) {
			int port = args.Length > 0 ? int.Parse(args[0]) : 5757;
			using (new GameServer(port).LoadCreators().Start()) {
				Console.WriteLine("server stand-in on http://127.0.0.1:" + port + "/ (Ctrl+C ends it)");
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
