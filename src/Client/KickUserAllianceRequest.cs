/*
 * Sends game.alliance.kick with the user string in the "user" field, after the base sync fields;
 * OnResult ignores the reply.
 */
using DravaRel;

namespace Client
{
	public class KickUserAllianceRequest : FreezerRequest
	{
		private string user;
		
		public KickUserAllianceRequest(string user)
		{
			this.user = user;
		}
		
		public override void OnResult (AuthWWW.Result result)
		{
		}
		
		public override string GetCommand ()
		{
			return "game.alliance.kick";
		}
		
		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			form.Add ("user", user);
		}
	}
}
