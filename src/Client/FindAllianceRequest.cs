/*
 * Sends the search text to game.alliance.find in the "search" field, after the base sync fields;
 * OnResult ignores the reply.
 */
using DravaRel;

namespace Client
{
	public class FindAllianceRequest : FreezerRequest
	{
		private string search;
		
		public FindAllianceRequest (string search)
		{
			this.search = search;
		}
		
		public override void OnResult (AuthWWW.Result result)
		{
		}
		
		public override string GetCommand ()
		{
			return "game.alliance.find";
		}
		
		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			form.Add ("search", search);
		}
	}
}
