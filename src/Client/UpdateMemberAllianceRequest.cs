
/*
 * Changes an alliance member, sending the user under "user" and the integer change under "change"
 * after the base fields.
 */
namespace Client
{
	public class UpdateMemberAllianceRequest : FreezerRequest
	{	
		private string user;
		private int change;

		public UpdateMemberAllianceRequest(string user, int change)
		{
			this.user = user;
			this.change = change;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.alliance.updateMember";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("user", user);
			form.Add("change", change);
		}
	}
}
