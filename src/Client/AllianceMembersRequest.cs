/*
 * Sends game.alliance.members with the alliance name in the "name" field, after the base sync
 * fields; OnResult ignores the reply.
 */
using DravaRel;

namespace Client
{
	public class AllianceMembersRequest : FreezerRequest
	{
		private string name;
		
		public AllianceMembersRequest (string name)
		{
			this.name = name;
		}
		
		public override void OnResult (AuthWWW.Result result)
		{
		}
		
		public override string GetCommand ()
		{
			return "game.alliance.members";
		}
		
		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			form.Add ("name", name);
		}
	}
}
