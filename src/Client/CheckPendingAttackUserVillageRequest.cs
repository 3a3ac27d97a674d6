
/*
 * Checks on a pending attack against a user village; the report id from the constructor is sent
 * under "id" after the base fields.
 */
namespace Client
{
	public class CheckPendingAttackUserVillageRequest : FreezerRequest
	{	
		public string reportId;
		
		public CheckPendingAttackUserVillageRequest(string reportId)
		{
			this.reportId = reportId;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.checkPendingAttackUserVillage";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("id", reportId);
		}
	}
}
