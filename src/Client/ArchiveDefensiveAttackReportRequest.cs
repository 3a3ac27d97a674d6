
/*
 * Archives one defensive attack report: the constructor keeps the report id and Populate sends it
 * under the key "id" after the base fields.
 */
namespace Client
{
	public class ArchiveDefensiveAttackReportRequest : FreezerRequest
	{	
		private string reportId;
		
		public ArchiveDefensiveAttackReportRequest(string reportId)
		{
			this.reportId = reportId;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.defensiveAttackReports.archive";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("id", reportId);
		}
	}
}
