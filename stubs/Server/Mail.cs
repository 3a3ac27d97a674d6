// Stand-in for the game's server: each user's mailbox. A mail gets the next sequence id of its
// recipient's box (User.mailSequence, sent as user.mailBox.sequenceId in every answer), so the recipient's
// client fetches it (game.mail, the newest count mails) on its next answer. Archive and update are kept.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	public partial class GameServer {
		public const int NoSuchPlayer = 401, NoSuchMail = 402;

		// Each user's mails, oldest first, as Client.Data.Mail reads them (plus "archived").
		public readonly Dictionary<string, List<JObject>> mailboxes = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);

		public List<JObject> Mailbox(User user) {
			List<JObject> box;
			if (!mailboxes.TryGetValue(user.username, out box)) mailboxes[user.username] = box = new List<JObject>();
			return box;
		}

		// Puts a mail in the recipient's box under its next sequence id; type is Standard unless named.
		public JObject SendMail(User to, string from, string subject, string message, JArray items, JArray troops, DateTime now, string type = "Standard") {
			var mail = new JObject {
				["_id"] = Guid.NewGuid().ToString("N").Substring(0, 24), ["t"] = type, ["fr"] = from, ["to"] = to.username,
				["st"] = subject, ["m"] = message, ["dd"] = new JObject { ["sec"] = Sec(now), ["usec"] = 0 },
				["i"] = items ?? new JArray(), ["tr"] = troops ?? new JArray(), ["u"] = new JArray(),
				["iD"] = new JArray(), ["tD"] = new JArray(), ["sequenceId"] = ++to.mailSequence
			};
			Mailbox(to).Add(mail);
			return mail;
		}

		User UserNamed(string name) {
			User u;
			if (!users.TryGetValue((name ?? "").Trim(), out u)) throw new Refusal(NoSuchPlayer, "There is no player called " + name);
			return u;
		}

		[Command("game.mail.send")]
		JObject SendMailCommand(Request req) {
			var to = UserNamed(req.Get("t"));
			var item = req.GetJson("i") as JObject;
			if (item != null) item["in"] = -1;
			SendMail(to, Me(req).username, "Message from " + req.user.username, req.Get("m"), item == null ? null : new JArray(item), null, req.now);
			return null;
		}

		[Command("game.mail")]
		JObject GetMail(Request req) {
			int count = Math.Max(0, req.GetInt("count"));
			var newest = Mailbox(Me(req)).Where(m => m["archived"] == null).Reverse().Take(count).Reverse();
			return new JObject { ["mail"] = new JArray(newest.Select(m => { var c = (JObject)m.DeepClone(); c.Remove("archived"); return c; })) };
		}

		JObject MailWithId(Request req, string id) {
			var mail = Mailbox(Me(req)).FirstOrDefault(m => (string)m["_id"] == id);
			if (mail == null) throw new Refusal(NoSuchMail, "That mail is gone");
			return mail;
		}

		[Command("game.mail.archive")]
		JObject ArchiveMail(Request req) {
			MailWithId(req, req.Get("id"))["archived"] = true;
			return null;
		}

		// The client's decisions on the mail's items and troops.
		[Command("game.mail.update")]
		JObject UpdateMail(Request req) {
			var sent = req.GetJson("mail") as JObject;
			var mail = MailWithId(req, (string)sent?["_id"]);
			mail["iD"] = sent["iD"] ?? new JArray();
			mail["tD"] = sent["tD"] ?? new JArray();
			return null;
		}
	}
}
