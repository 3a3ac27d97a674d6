/*
 * Runs the training camp's shield tab in one of three states, chosen by comparing server-adjusted
 * UTC seconds with the shield's end time and the cooldown: shielded, cooling down, or able to buy.
 * Buy-button presses are matched back to their shield row and sent as a purchase request through a
 * message overlay. When the request completes, the panel redraws so it shows the new state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Client;
using Client.Data;

using Client.Data.Codex;

using Unit = UnitIndDef;
using UnitType = Client.Data.Codex.UnitInfo.Type;

public class VillageTrainingCampShieldPanel : VillageBuildingPanel {
	
	public tk2dTextMesh introLabel;
	public tk2dTextMesh warningLabel;
	public List<VillageTrainingCampShieldItem> shieldItemList = new List<VillageTrainingCampShieldItem>();
	
	
	void OnEnable () {
		
		// Subscriptions here are removed in OnDisable. One handler serves all the buy buttons and
		// tells them apart by the sending element.
		foreach(VillageTrainingCampShieldItem item in shieldItemList) {
			item.buyButton.inputAction += HandleinputAction;
		}
		
	}
	
	void OnDisable () {
		
		foreach(VillageTrainingCampShieldItem item in shieldItemList) {
			item.buyButton.inputAction -= HandleinputAction;
		}
	}
	
	/// <summary>
	/// Only DO_DOWN buys. The loop finds the row whose button sent the event and stops at the first
	/// match.
	/// </summary>
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input) {
		if(action == InputElement.InputAction.DO_DOWN) {
			foreach(VillageTrainingCampShieldItem item in shieldItemList) {
				if(element == item.buyButton) {
					BuyShield(item.villageShieldInfo);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Wraps one purchase request, carrying the shield id as a string, in a list for
	/// TinyMessageMenu. The overlay shows a two-second message and calls HandlePurchaseComplete
	/// with the outcome.
	/// </summary>
	private void BuyShield(VillageShieldInfo villageShieldInfo) {
		
		List<FreezerRequest> requestList = new List<FreezerRequest>();
		requestList.Add(new PurchaseVillageShieldRequest(villageShieldInfo.id.ToString()));
		
		WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams {
			message = "Purchasing shield",
			overrideTime = 2f,
			requests = requestList,
			resolveFunc = HandlePurchaseComplete
		});
	}
	
	/// <summary>
	/// On failure, shows the returned message in an alert. In both cases the panel redraws, so a
	/// successful purchase switches it to the shielded state.
	/// </summary>
	void HandlePurchaseComplete(JSONWrapper json, bool success, string message) {
		if(success) {
		} else {
			
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams {
				title = "OOPS",
				message = message,
				but1Text = "OK",
			});
		}
		
		RefreshDisplay();
	}
	
	
	public override void RefreshDisplay() {
		
		// While shielded, the remaining time is end minus now in seconds, the warning is shown and
		// every buy row is hidden.
		if(ClientManager.client.userData.stats.IsVillageShielded()) {
			
			introLabel.text = "Your village is currently protected by a shield.\n\nTime Remaining: ";
			introLabel.text += (ClientManager.client.userData.stats.villageShieldUntil.sec - ClientManager.client.serverAdjustedUTC.sec).FormatTimeFull();
			
			warningLabel.gameObject.SetActive(true);
			warningLabel.text = "Note: If you raid another player's village, your shield will drop!";
			warningLabel.Commit();
			
			foreach(VillageTrainingCampShieldItem item in shieldItemList) {
				item.gameObject.SetActive(false);
			}
			
		} else if (ClientManager.client.serverAdjustedUTC.sec - ClientManager.client.userData.stats.villageShieldUntil.sec < CodexGeneral.instance.GetVillageShieldCooldown()) {
			
			introLabel.text = "Your village shields are currently cooling down.  You can set them again soon.\n\nTime Remaining: ";
			introLabel.text += (CodexGeneral.instance.GetVillageShieldCooldown() - (ClientManager.client.serverAdjustedUTC.sec-ClientManager.client.userData.stats.villageShieldUntil.sec)).FormatTimeFull();
			
		} else {
			
			introLabel.text = "Set a shield to hide your village and protect your troops from attack.";
			
			warningLabel.gameObject.SetActive(false);
			
			List<VillageShieldInfo> infoList = CodexGeneral.instance.GetVillageShields();
			// Rows beyond the codex shield count are hidden, and shields beyond the number of rows
			// are not shown.
			for(int i = 0; i < shieldItemList.Count; i++) {
				VillageTrainingCampShieldItem item = shieldItemList[i];
				
				if(i < infoList.Count) {
					item.gameObject.SetActive(true);
					item.Init(infoList[i]);
				} else {
					item.gameObject.SetActive(false);
				}
				
			}
		}
				
		// A single Commit covers the intro text set in all three branches.
		introLabel.Commit();
	}
	
}
