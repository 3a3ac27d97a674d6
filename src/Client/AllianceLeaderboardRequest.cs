
/*
 * Asks for one page of the alliance leaderboard, adding the page number under "page" after the
 * fields the base Populate writes.
 */
namespace Client
{
	public class AllianceLeaderboardRequest : FreezerRequest
	{	
		public int page;
		
		public AllianceLeaderboardRequest(int page)
		{
			this.page = page;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.alliance.leaderboard";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("page", page);
		}
	}
}
