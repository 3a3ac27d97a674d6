
/*
 * Requests one page of the alliance army-rating leaderboard: Populate appends the page number
 * under "page" after whatever the base Populate writes.
 */
namespace Client
{
	public class AllianceArmyRatingLeaderboardRequest : FreezerRequest
	{	
		public int page;
		
		public AllianceArmyRatingLeaderboardRequest(int page)
		{
			this.page = page;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.alliance.armyRatingLeaderboard";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("page", page);
		}
	}
}
