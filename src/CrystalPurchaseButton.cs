/*
 * Shows a crystal pack's amount and store price, and copies the store's price and currency onto
 * the pack info.
 */
using UnityEngine;
using Client.Data.Codex;
using Client;

public class CrystalPurchaseButton : MonoBehaviour {

	public InputElement inputElement;
	public UICurrencyText amountLabel;
	public tk2dTextMesh costLabel;

	public CrystalPurchaseInfo crystalPurchaseInfo {
		get; private set;
	}

	public void Init(CrystalPurchaseInfo crystalPurchaseInfo) {
		this.crystalPurchaseInfo = crystalPurchaseInfo;

		amountLabel.UpdateValue(crystalPurchaseInfo.amount);

		StoreProduct product = StoreManager.instance.GetProduct(crystalPurchaseInfo.purchaseId);
		// When no store product is found, the price fields are left unchanged and the cost label
		// keeps its existing text.
		if(product != null) {
			costLabel.text = product.formattedPrice;

			Debug.Log("---wtfwtf micros:" + product.price_amount_micros);
			// The micros string is divided by one million, so "4990000" gives 4.99.
			crystalPurchaseInfo.price = decimal.Parse(product.price_amount_micros) / new decimal(1000000); //easier to set here instead of waiting for validation (:
			crystalPurchaseInfo.currencyCode = product.currencyCode;
		}

		costLabel.Commit();
	}
}
