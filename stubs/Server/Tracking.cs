// Stand-in for the game's tracking, crash-log and push services: every call that reaches them is kept in
// memory (what a test looks at); a form that names a command (the crash-log router) is answered as one.
using System.Collections.Concurrent;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	public class Hit {
		public string host, path;
		public Dictionary<string, string> form;
	}

	public partial class GameServer {
		public readonly ConcurrentQueue<Hit> hits = new ConcurrentQueue<Hit>();
		public readonly ConcurrentQueue<JObject> crashReports = new ConcurrentQueue<JObject>();
		public readonly ConcurrentQueue<Dictionary<string, string>> loggedErrors = new ConcurrentQueue<Dictionary<string, string>>();

		// A call to a service other than the game's API and settings: the tracking servers, crash logs, push.
		JObject Service(string host, string[] rest, Dictionary<string, string> form) {
			hits.Enqueue(new Hit { host = host, path = string.Join("/", rest), form = form });
			if (form.ContainsKey("cmd")) return Api(form);
			return new JObject { ["ok"] = true };
		}

		[Command("common.crashReport")]
		JObject CrashReport(Request req) {
			var logs = req.GetJson("crash_logs") as JArray;
			if (logs == null) throw new Refusal(400, "No crash logs");
			foreach (JObject log in logs) crashReports.Enqueue(log);
			return null;
		}

		[Command("guest.logError")]
		JObject LogError(Request req) {
			loggedErrors.Enqueue(new Dictionary<string, string> { ["version"] = req.Get("version"), ["error"] = req.Get("error"), ["stack"] = req.Get("stack") });
			return null;
		}
	}
}
