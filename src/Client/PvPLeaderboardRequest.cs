
/*
 * Requests one page of the PvP leaderboard, sending the page number under "page" after the base
 * fields.
 */
namespace Client
{
	public class PvPLeaderboardRequest : FreezerRequest
	{
		public int page;
		
		public PvPLeaderboardRequest(int page)
		{
			this.page = page;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.pvpLeaderboard";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("page", page);
		}
	}
}
