
/*
 * Fetches one user's defence for a region: Populate sends the user id under "u" and the region
 * under "r" after the base form fields.
 */
namespace Client
{
	public class FetchDefenceRequest : FreezerRequest
	{	
		public string userId;
		private string region;

		public FetchDefenceRequest(string userId, string region)
		{
			this.userId = userId;
			this.region = region;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.fetchDefence";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("u", userId);
			form.Add("r", region);
		}
	}
}
