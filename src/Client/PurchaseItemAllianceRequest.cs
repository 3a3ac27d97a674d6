
/*
 * Buys an item through the alliance, sending the item id under "itemId" after the base form
 * fields.
 */
namespace Client
{
	public class PurchaseItemAllianceRequest : FreezerRequest
	{	
		private int itemId;

		public PurchaseItemAllianceRequest(int itemId)
		{
			this.itemId = itemId;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.alliance.purchaseItem";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("itemId", itemId);
		}
	}
}
