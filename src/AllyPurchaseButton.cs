/*
 * A button for one ally purchase offer, showing its duration and the store price for its purchase
 * id.
 */
using UnityEngine;




using Data = Client.Data.Codex;



public class AllyPurchaseButton : MonoBehaviour {

	public InputElement inputElement;



	public Data.AllyPurchaseInfo allyPurchaseInfo { get; private set; }



	public tk2dTextMesh amountLabel;

	public tk2dTextMesh costLabel;



	public void Init(Data.AllyPurchaseInfo allyPurchaseInfo) {

		this.allyPurchaseInfo = allyPurchaseInfo;



		// Amounts below 998 show as days, so 30 shows "30 DAYS"; 998 or more shows "LIFETIME!".
		if(allyPurchaseInfo.amount < 998) {

			amountLabel.text = "" + allyPurchaseInfo.amount + " DAYS";

		} else {

			amountLabel.text = "LIFETIME!";

		}

		amountLabel.Commit();



		StoreProduct product = StoreManager.instance.GetProduct(allyPurchaseInfo.purchaseId);

		// With no store product for the id, costLabel keeps whatever text it had, but it is still
		// committed.
		if(product != null) {

			costLabel.text = product.formattedPrice;

		}

		costLabel.Commit();

	}

}
