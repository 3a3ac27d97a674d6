/*
 * Requests game.alliance.getApplications with the alliance id in the "id" field, after the base
 * sync fields; the reply is not handled here.
 */
using DravaRel;

namespace Client
{
	public class GetApplicationsAllianceRequest : FreezerRequest
	{
		private string allianceId;
		
		public GetApplicationsAllianceRequest(string allianceId)
		{
			this.allianceId = allianceId;
		}
		
		public override void OnResult (AuthWWW.Result result)
		{
		}
		
		public override string GetCommand ()
		{
			return "game.alliance.getApplications";
		}
		
		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			form.Add ("id", allianceId);
		}
	}
}
