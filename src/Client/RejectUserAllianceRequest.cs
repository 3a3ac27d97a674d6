
/*
 * Rejects a user from an alliance, sending the user under "user" and the alliance id under
 * "allianceId" after the base form fields.
 */
namespace Client
{
	public class RejectUserAllianceRequest : FreezerRequest
	{	
		private string user;
		private string allianceId;

		public RejectUserAllianceRequest(string user, string allianceId)
		{
			this.user = user;
			this.allianceId = allianceId;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.alliance.reject";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("user", user);
			form.Add("allianceId", allianceId);
		}
	}
}
