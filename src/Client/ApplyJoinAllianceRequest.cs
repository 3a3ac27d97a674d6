/*
 * Requests game.alliance.apply for the named alliance; Populate calls the base first, so the
 * shared sync fields come before "name".
 */
using DravaRel;

namespace Client
{
	public class ApplyJoinAllianceRequest : FreezerRequest
	{
		private string name;
		
		public ApplyJoinAllianceRequest(string name)
		{
			this.name = name;
		}
		
		public override void OnResult (AuthWWW.Result result)
		{
		}
		
		public override string GetCommand ()
		{
			return "game.alliance.apply";
		}
		
		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			form.Add ("name", name);
		}
	}
}
