// Stand-in for the game's server: the end of a battle (game.completeAttack). The client sends it for a PvP
// attack only; the attack's report, the defender's side and any cleared-scouts reward are the PvP stand-in's
// part (CompletePvPAttack, in PvP.cs where that stand-in is present). An attack no longer held is refused.
using Newtonsoft.Json.Linq;

namespace ServerStandIn {
	public partial class GameServer {
		public const int NoSuchAttack = 604;

		[Command("game.completeAttack")]
		JObject CompleteAttack(Request req) {
			LoggedIn(req);
			var pvp = GetType().GetMethod("CompletePvPAttack");
			var answer = pvp == null ? null : (JObject)pvp.Invoke(this, new object[] { req });
			if (answer == null) throw new Refusal(NoSuchAttack, "This attack is over");
			return answer;
		}
	}
}
