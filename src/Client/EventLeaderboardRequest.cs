
/*
 * Requests one page of the event leaderboard, sending the page number under "page" after the base
 * form fields.
 */
namespace Client
{
	public class EventLeaderboardRequest : FreezerRequest
	{
		public int page;
		
		public EventLeaderboardRequest(int page)
		{
			this.page = page;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.eventLeaderboard";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("page", page);
		}
	}
}
