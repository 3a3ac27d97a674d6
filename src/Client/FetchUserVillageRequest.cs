
/*
 * Fetches another user's village by sending that user's id under "u" after the base form fields.
 */
namespace Client
{
	public class FetchUserVillageRequest : FreezerRequest
	{	
		public string userId;
		
		public FetchUserVillageRequest(string userId)
		{
			this.userId = userId;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.fetchUserVillage";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("u", userId);
		}
	}
}
