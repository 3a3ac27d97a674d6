/*
 * Lists crystal purchase options on buttons and starts a store purchase for the one pressed.
 * ProcessOpen binds the first four codex crystal purchases to the first four buttons, in order. A
 * press logs a tracking event and queues a purchase request carrying the user id, price, currency
 * and the reason from the params.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Client;
using Client.Data;
using Client.Data.Codex;

public class MerchantsCrystalMenuParams : Window2Params {
	/// <summary>
	/// Forwarded as the purchase reason; opening the window without these params sends null.
	/// </summary>
	public string reason;
}

public class MerchantsCrystalMenu : Window2 {
	public InputElement closeButton;
	public List<CrystalPurchaseButton> buttons;
	
	private MerchantsCrystalMenuParams param;
	
	#region Unity lifecycle
	
	protected override void Enable () {
		closeButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		foreach (CrystalPurchaseButton button in buttons) {
			button.inputElement.inputAction += new InputElement.OnInputAction(HandleinputAction);
		}
		background.inputAction += new InputElement.OnInputAction(HandleinputAction);
	}
	
	protected override void Disable () {
		closeButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		foreach (CrystalPurchaseButton button in buttons) {
			button.inputElement.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		}
		background.inputAction -= new InputElement.OnInputAction(HandleinputAction);
	}
	
	#endregion
	
	#region Event Handlers
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input) {
		if (action == InputElement.InputAction.DOWN) {
			if (element == closeButton) {
				CloseSelf();
			} else {
				// The first button whose element matches handles the press, and the loop stops
				// there.
				foreach (CrystalPurchaseButton button in buttons) {
					if (button.inputElement == element) {
						// Logs the purchase id as the label and the crystal amount as the value,
						// before the purchase is queued.
						TrackingManager.TrackGAEvent("Player", "Start Crystal Purchase", button.crystalPurchaseInfo.purchaseId, button.crystalPurchaseInfo.amount);
						
						FreezerStoreManager.Add(new PurchaseRequest.PurchaseInfo(ClientManager.client.User._id, button.crystalPurchaseInfo.purchaseId) {
							price = button.crystalPurchaseInfo.price,
							currencyCode = button.crystalPurchaseInfo.currencyCode,
							reason = param != null ? param.reason : null
						});
						break;
					}
				}
			}
		}
	}
	
	#endregion
	
	#region Opening and Closing
	
	override protected IEnumerator ProcessOpen (Window2Params parameters) {
		param = parameters as MerchantsCrystalMenuParams;
		
		// Needs at least four buttons and four codex crystal purchases; with fewer, the indexing
		// throws.
		buttons[0].Init(CodexGeneral.instance.GetCrystalPurchases()[0]);
		buttons[1].Init(CodexGeneral.instance.GetCrystalPurchases()[1]);
		buttons[2].Init(CodexGeneral.instance.GetCrystalPurchases()[2]);
		buttons[3].Init(CodexGeneral.instance.GetCrystalPurchases()[3]);
		
		OnOpenComplete();
		

		TrackingManager.TrackGAScreen("CrystalMerchant");
		
		yield break;
	}
	
	#endregion
}
