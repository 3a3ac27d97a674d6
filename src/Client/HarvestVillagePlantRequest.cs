
/*
 * Harvests the plant in one village building, sending the building id under "id" after the base
 * form fields.
 */
namespace Client
{
	public class HarvestVillagePlantRequest : FreezerRequest
	{	
		private int buildingId;
		
		public HarvestVillagePlantRequest(int buildingId)
		{
			this.buildingId = buildingId;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.harvestVillagePlant";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("id", buildingId);
		}
	}
}
