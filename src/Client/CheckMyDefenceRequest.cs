
/*
 * Asks the server to check the player's defence for one region, sent under the short key "r" after
 * the base fields.
 */
namespace Client
{
	public class CheckMyDefenceRequest : FreezerRequest
	{	
		private string region;
		
		public CheckMyDefenceRequest(string region)
		{
			this.region = region;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.checkMyDefence";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("r", region);
		}
	}
}
