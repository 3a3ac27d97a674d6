
/*
 * Requests one page of the mine leaderboard for a region, sending "region" and then "page" after
 * the base form fields.
 */
namespace Client
{
	public class MineLeaderboardRequest : FreezerRequest
	{
		public string region;
		public int page;
		
		public MineLeaderboardRequest(string region, int page)
		{
			this.region = region;
			this.page = page;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.mineLeaderboard";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("region", region);
			form.Add("page", page);
		}
	}
}
