
/*
 * Cancels the village attack tied to a report id, which Populate sends under "id" after the base
 * form fields.
 */
namespace Client
{
	public class CancelVillageAttackRequest : FreezerRequest
	{	
		public string reportId;
		
		public CancelVillageAttackRequest(string reportId)
		{
			this.reportId = reportId;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.cancelVillageAttack";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("id", reportId);
		}
	}
}
