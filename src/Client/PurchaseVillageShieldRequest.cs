/*
 * Buys a village shield, sending the shield id under "shieldId" after the base form fields.
 */
using UnityEngine;

namespace Client
{
	public class PurchaseVillageShieldRequest : FreezerRequest
	{	
		private string shieldId;
		
		public PurchaseVillageShieldRequest(string shieldId)
		{
			this.shieldId = shieldId;	
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.purchaseVillageShield";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("shieldId", shieldId);
		}
	}
}
