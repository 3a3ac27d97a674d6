
/*
 * Requests defensive attack reports, sending the wanted count under "count" after the fields the
 * base Populate writes.
 */
namespace Client
{
	public class GetDefensiveAttackReportsRequest : FreezerRequest
	{	
		public int count;
		
		public GetDefensiveAttackReportsRequest(int count)
		{
			this.count = count;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.defensiveAttackReports";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("count", count);
		}
	}
}
