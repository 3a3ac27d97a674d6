/*
 * Sends game.alliance.join with the alliance name in the "name" field, after the base sync fields;
 * OnResult does nothing.
 */
using DravaRel;

namespace Client
{
	public class JoinAllianceRequest : FreezerRequest
	{
		private string name;
		
		public JoinAllianceRequest(string name)
		{
			this.name = name;
		}
		
		public override void OnResult (AuthWWW.Result result)
		{
		}
		
		public override string GetCommand ()
		{
			return "game.alliance.join";
		}
		
		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			form.Add ("name", name);
		}
	}
}
