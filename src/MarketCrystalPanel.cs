/*
 * Shows the crystal packs that CodexGeneral offers and starts a purchase when one of them is
 * tapped. Refresh fills the first four buttons from the codex list in order and sets the offer
 * text. Enabling the panel subscribes each button's input element to a shared handler, and
 * disabling it unsubscribes them. A left-up on a button logs tracking events and queues a purchase
 * request in FreezerStoreManager, tagged "Market".
 */
using System.Collections.Generic;

using UnityEngine;

using Client;
using Client.Data.Codex;
using Client.Data;

public class MarketCrystalPanel : MonoBehaviour
{
	public List<CrystalPurchaseButton> buttons;
	
	public tk2dTextMesh mainLabel;

    #region Unity lifecycle

    void OnEnable()
    {
		// The set of buttons subscribed here must be the same set removed in OnDisable; otherwise
		// handlers stay attached or get doubled.
		foreach(CrystalPurchaseButton button in buttons){
			button.inputElement.inputAction += HandleinputAction;
		}
    }
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.LEFT_UP){
			foreach(CrystalPurchaseButton button in buttons){
				// All buttons share one handler, so the element that fired is matched back to its
				// button to find which pack was tapped.
				if(button.inputElement == element){
					TrackingManager.TrackGAEvent("Player", "Start Crystal Purchase", button.crystalPurchaseInfo.purchaseId, button.crystalPurchaseInfo.amount);
					TrackingManager.TrackUnity("StartCrystalPurchase", new Dictionary<string, object>{
						{"id", button.crystalPurchaseInfo.purchaseId}
					});

					// The request carries the current user's id plus the pack's purchase id, price
					// and currency code.
					FreezerStoreManager.Add(new Client.PurchaseRequest.PurchaseInfo(ClientManager.client.User._id, button.crystalPurchaseInfo.purchaseId){
						price = button.crystalPurchaseInfo.price,
						currencyCode = button.crystalPurchaseInfo.currencyCode,
						reason = "Market"
					});
					// Stop after the first match so a single tap queues only one purchase.
					break;
				}
			}
		}
	}

    void OnDisable()
    {
		foreach(CrystalPurchaseButton button in buttons){
			button.inputElement.inputAction -= HandleinputAction;
		}
    }

    #endregion
	
	public void Init(){
		this.Refresh();
	}
	
	public void Refresh(){
		// This needs at least four buttons and four crystal purchases; with fewer, the index
		// throws.
		buttons[0].Init(CodexGeneral.instance.GetCrystalPurchases()[0]);
		buttons[1].Init(CodexGeneral.instance.GetCrystalPurchases()[1]);
		buttons[2].Init(CodexGeneral.instance.GetCrystalPurchases()[2]);
		buttons[3].Init(CodexGeneral.instance.GetCrystalPurchases()[3]);
		
		
		this.mainLabel.text = CodexGeneral.instance.GetCrystalOfferText();
		
		this.mainLabel.Commit();
		
	}
	
	public void Open()
	{
		gameObject.SetActive(true);
	}
}
