/*
 * Confirms a crystal purchase. It shows the crystal amount and picks a chest sprite by comparing
 * the purchase id with three store ids from IAPManager. Only a release on the close button closes
 * it.
 */
using UnityEngine;
using System.Collections;

using Client.Data;

public class PurchaseCrystalSuccessMenuParams : Window2Params {
	public string purchaseId;
	public int amount;
}

public class PurchaseCrystalSuccessMenu : Window2 {
	
	public InputElement closeButton;
	
	public UICurrencyText amount;
	
	public GeekSprite chestIcon;
	
	protected override void Enable (){
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable (){
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		
		if(action == InputElement.InputAction.RELEASE){
			
			if(element == closeButton){
				CloseSelf();
			}
			
		}
	}

	override protected System.Collections.IEnumerator ProcessOpen (Window2Params parameters)
	{
		PurchaseCrystalSuccessMenuParams param = parameters as PurchaseCrystalSuccessMenuParams;
		
		amount.UpdateValue(param.amount);
		
		// Any id that matches none of the three keeps this smallest sprite. Each match moves one
		// size up: medium gets small, massive gets medium, enormous gets large.
		string spriteId = "icon_chest_smaller";
		Debug.Log("WTF: param.purchaseId:" + param.purchaseId + IAPManager.GetIAP(IAPManager.IAP.ENORMOUS_CHEST_CRYSTAL));
		if(param.purchaseId == IAPManager.GetIAP(IAPManager.IAP.MEDIUM_CHEST_CRYSTAL))
		{
			spriteId = "icon_chest_small";			
		}
		else if(param.purchaseId == IAPManager.GetIAP(IAPManager.IAP.MASSIVE_CHEST_CRYSTAL))
		{
			spriteId = "icon_chest_medium";
		}
		else if(param.purchaseId == IAPManager.GetIAP(IAPManager.IAP.ENORMOUS_CHEST_CRYSTAL))
		{
			spriteId = "icon_chest_large";	
		}		
		// The chosen name is looked up in the "_MerchantSpriteManager" collection.
		chestIcon.SwapSprite(new GeekSpriteReference("_MerchantSpriteManager", spriteId));
		
		OnOpenComplete();
		yield break;
	}
}
