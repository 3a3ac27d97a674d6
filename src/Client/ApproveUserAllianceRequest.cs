/*
 * Sends game.alliance.approve with the user string in the "user" field, after the base sync
 * fields; OnResult does nothing.
 */
using DravaRel;

namespace Client
{
	public class ApproveUserAllianceRequest : FreezerRequest
	{
		private string user;
		
		public ApproveUserAllianceRequest (string user)
		{
			this.user = user;
		}
		
		public override void OnResult (AuthWWW.Result result)
		{
		}
		
		public override string GetCommand ()
		{
			return "game.alliance.approve";
		}
		
		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			form.Add ("user", user);
		}
	}
}
