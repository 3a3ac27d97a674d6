/*
 * Offers three fixed gold amounts; when one is pressed, it adds that amount to the user's gold and
 * posts a notification. ProcessOpen binds 100, 500 and 2000 gold to the first three buttons. The
 * press handler finds the matching button and uses its amount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Client;
using Client.Data.Codex;

public class MerchantsGoldMenu : Window2 {
	public InputElement closeButton;
	public List<GoldPurchaseButton> buttons;
	
	#region Unity lifecycle
	
	protected override void Enable () {
		closeButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		foreach (GoldPurchaseButton button in buttons) {
			button.inputElement.inputAction += new InputElement.OnInputAction(HandleinputAction);
		}
		background.inputAction += new InputElement.OnInputAction(HandleinputAction);
	}
	
	protected override void Disable () {
		closeButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		foreach (GoldPurchaseButton button in buttons) {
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
				foreach (GoldPurchaseButton button in buttons) {
					if (button.inputElement == element) {
						// The amount is added to the local resources and then announced; for
						// example, pressing the 500 button posts "RECEIVED 500 GOLD" with the
						// current UTC time.
						ClientManager.client.userData.resources.gold.AddAmount(button.goldPurchaseInfo.amount);
						GameNotificationManager.instance.AddNotification(new GameNotification {
							date = MongoDate.NowUTC,
							message = "RECEIVED " + button.goldPurchaseInfo.amount + " GOLD",
							type = GameNotification.Type.Gold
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
		// Needs at least three buttons in the list; with fewer, the indexing throws.
		buttons[0].Init(new GoldPurchaseInfo {
			amount = 100
		});
		
		buttons[1].Init(new GoldPurchaseInfo {
			amount = 500
		});
		
		buttons[2].Init(new GoldPurchaseInfo {
			amount = 2000
		});
		
		OnOpenComplete();
		
		yield break;
	}
	
	#endregion
}
