// Stand-in for the game's server: guests, registration, login and the settings service.
using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	public partial class GameServer {
		public const int EmptyName = 101, NameTaken = 102, WrongLogin = 103, EmailTaken = 104, NoSuchEmail = 105, BadEmail = 106, ShortPassword = 107;

		[Command("guest.ping")]
		JObject Ping(Request req) {
			return null;
		}

		[Command("guest.register")]
		JObject Register(Request req) {
			string name = req.Get("username").Trim();
			if (name.Length == 0) throw new Refusal(EmptyName, "Please enter a name");
			if (users.ContainsKey(name)) throw new Refusal(NameTaken, "That name is taken");
			var user = new User { username = name, dateAdded = req.now, lastUpdate = req.now };
			TakeFullData(user, req.GetJson("userData3") as JObject);
			users[name] = user;
			req.user = user;
			return null;
		}

		[Command("guest.login")]
		JObject Login(Request req) {
			User user;
			string name = req.Get("loginUsername").Trim();
			if (name.Length == 0) throw new Refusal(EmptyName, "Please enter a name");
			if (!users.TryGetValue(name, out user) || user.password.Length == 0 || user.password != req.Get("loginPassword")) {
				throw new Refusal(WrongLogin, "Wrong name or password");
			}
			user.userKey = Guid.NewGuid().ToString("N");
			req.user = user;
			return new JObject { ["i_uD3"] = user.FullData() };
		}

		[Command("game.registerFull")]
		JObject RegisterFull(Request req) {
			string email = req.Get("email").Trim();
			string password = req.Get("password");
			if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) throw new Refusal(BadEmail, "Please enter a valid email");
			if (password.Length < 3) throw new Refusal(ShortPassword, "Your password is too short");
			foreach (var other in users.Values) {
				if (other != req.user && string.Equals(other.email, email, StringComparison.OrdinalIgnoreCase)) throw new Refusal(EmailTaken, "That email is already registered");
			}
			req.user.email = email;
			req.user.password = password;
			return null;
		}

		[Command("guest.forgotPassword")]
		JObject ForgotPassword(Request req) {
			string email = req.Get("forgotEmail").Trim();
			foreach (var user in users.Values) {
				if (user.email.Length > 0 && string.Equals(user.email, email, StringComparison.OrdinalIgnoreCase)) {
					// No mail leaves this machine: the answer says where it would have gone.
					return new JObject { ["sentTo"] = user.email };
				}
			}
			throw new Refusal(NoSuchEmail, "No player has that email");
		}
	}
}
