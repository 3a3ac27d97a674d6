// Stand-in for the game's server: the feedback players send from the help screen.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	public partial class GameServer {
		// Each feedback as it arrived: its text, the game's version, and who sent it ("-" for a guest).
		public readonly List<JObject> feedback = new List<JObject>();

		[Command("guest.feedback")]
		JObject Feedback(Request req) {
			feedback.Add(new JObject { ["f"] = req.Get("f"), ["v"] = req.Get("v"), ["u"] = req.user != null ? req.user.username : "-", ["d"] = Sec(req.now) });
			return null;
		}
	}
}
