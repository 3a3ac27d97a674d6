/*
 * Sends game.alliance.leave with only the base sync fields and no arguments of its own.
 */
using DravaRel;

namespace Client
{
	public class LeaveAllianceRequest : FreezerRequest
	{
		
		public LeaveAllianceRequest()
		{
			
		}
		
		public override void OnResult (AuthWWW.Result result)
		{
		}
		
		public override string GetCommand ()
		{
			return "game.alliance.leave";
		}
		
		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
		}
	}
}
