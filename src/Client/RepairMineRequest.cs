/*
 * Repairs the mine in one region, sending the region under "r" after the base form fields.
 */
using Client.Data;

namespace Client
{
	public class RepairMineRequest : FreezerRequest
	{	
		private string region;
		
		public RepairMineRequest(string region)
		{
			this.region = region;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.repairMine";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("r", region);
		}
	}
}
