
/*
 * Requests one page of the trophy leaderboard, sending the page number under "page" after the base
 * form fields.
 */
namespace Client
{
	public class TrophyLeaderboardRequest : FreezerRequest
	{
		public int page;
		
		public TrophyLeaderboardRequest(int page)
		{
			this.page = page;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.trophyLeaderboard";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("page", page);
		}
	}
}
