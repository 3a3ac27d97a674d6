/*
 * Confirms an ally purchase by showing how long it lasts, read from the FreezerPurchase passed in
 * the params. Only a release on the close button closes it; the background is subscribed with no
 * branch.
 */
using UnityEngine;
using System.Collections;

using Client.Data;

public class PurchaseAllySuccessMenuParams : Window2Params {
	public Client.Data.FreezerPurchase purchase;	
}

public class PurchaseAllySuccessMenu : Window2 {
	
	public InputElement closeButton;
	
	public UICurrencyText amount;
	
	public tk2dTextMesh amountLabel;
	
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
		PurchaseAllySuccessMenuParams param = parameters as PurchaseAllySuccessMenuParams;
		
		// Amounts above 999 show a lifetime label instead of a day count. For example, 30 gives
		// "+30 DAYS", 999 gives "+999 DAYS" and 1000 gives "LIFETIME!".
		if(param.purchase.amount > 999){
			amountLabel.text = "LIFETIME!";
		}
		else{
			amountLabel.text = "+" + param.purchase.amount + " DAYS";
		}
		amountLabel.Commit();
	
				
		OnOpenComplete();
		yield break;
	}
}
