/*
 * Fetches an alliance by name through game.alliance.get, after the base sync fields; OnResult
 * ignores the reply.
 */
using DravaRel;

namespace Client
{
	public class GetAllianceRequest : FreezerRequest
	{
		private string name;
		
		public GetAllianceRequest(string name)
		{
			this.name = name;
		}
		
		public override void OnResult (AuthWWW.Result result)
		{
		}
		
		public override string GetCommand ()
		{
			return "game.alliance.get";
		}
		
		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			form.Add ("name", name);
		}
	}
}
