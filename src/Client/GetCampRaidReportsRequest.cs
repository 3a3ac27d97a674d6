
/*
 * Requests up to the given count of camp raid reports, sent under "count" after the base form
 * fields.
 */
namespace Client
{
	public class GetCampRaidReportsRequest : FreezerRequest
	{	
		public int count;
		
		public GetCampRaidReportsRequest(int count)
		{
			this.count = count;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.campRaidReports";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("count", count);
		}
	}
}
