
/*
 * Requests one user's profile by sending that user's id under "u" after the base form fields.
 */
namespace Client
{
	public class GetUserProfileRequest : FreezerRequest
	{	
		public string userId;

		public GetUserProfileRequest(string userId)
		{
			this.userId = userId;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.getUserProfile";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("u", userId);
		}
	}
}
