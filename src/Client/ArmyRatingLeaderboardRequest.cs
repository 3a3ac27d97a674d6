
/*
 * Requests one page of the player army-rating leaderboard, sending the page number under "page"
 * after the base form fields.
 */
namespace Client
{
	public class ArmyRatingLeaderboardRequest : FreezerRequest
	{	
		public int page;
		
		public ArmyRatingLeaderboardRequest(int page)
		{
			this.page = page;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.armyRatingLeaderboard";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("page", page);
		}
	}
}
