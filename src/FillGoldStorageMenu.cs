/*
 * Offers to fill gold storage to capacity in exchange for crystals. ProcessOpen shows the free
 * capacity and its crystal price. The buy button recomputes both values, then checks that the gold
 * can be added and that the crystals can be spent, in that order. A failed check sends the player
 * to an alert or to the not-enough-crystal window. Otherwise the purchase is tracked, and a spend
 * command followed by a collect command is submitted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class FillGoldStorageMenu : Window2 {
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh descriptionLabel;
	public InputElement closeButton;
	public InputElement buyButton;
	public tk2dTextMesh buyAmountLabel;
	public UICurrencyText goldAmount;

	protected override void Enable () {
		closeButton.inputAction += HandleinputAction;
		buyButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}

	protected override void Disable () {
		closeButton.inputAction -= HandleinputAction;
		buyButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if (action == InputElement.InputAction.CLICK) {
			if (element == closeButton) {
				CloseSelf();
			} else if (element == buyButton) {
				// Both values are recomputed at click time, not taken from ProcessOpen, so the
				// charge follows the free capacity at that moment.
				int goldToFill = ClientManager.client.userData.resources.gold.GetCapacityLeft();
				int costInCrystal = CodexGeneral.instance.GetCrystalCostByGold(goldToFill);

				// When storage cannot take the gold, this alert is shown and the crystal check is
				// not reached.
				if (!ClientManager.client.userData.resources.gold.CanAddAmount(goldToFill)) {
					WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams(){ title="OOPS", message="Not enough gold storage available! Upgrade your Gold Vault or Headquarters in your village!", but1Text="OK"});
				} else if (!ClientManager.client.userData.resources.crystal.CanSpend(costInCrystal)) {
					// crystalNeeded is the shortfall. For example, a cost of 50 with 30 crystals
					// held gives 20.
					WindowManager2.GetInstance().OpenWindowOverlay<NotEnoughCrystal2Menu>(new NotEnoughCrystal2MenuParams() { crystalAction="fill your Gold stores", crystalNeeded=costInCrystal-ClientManager.client.userData.resources.crystal.GetAmount() });
				} else {
					TrackingManager.Track("FillGoldStores", goldToFill, "fill Gold stores");
					TrackingManager.TrackGAEvent("Gold", "Fill Stores", "fill Gold stores", goldToFill);
					TrackingManager.TrackGAEvent("Crystal", "Spend", "fill Gold stores", costInCrystal);
					TrackingManager.TrackCrystalSpend(costInCrystal, "fill Gold stores");
		            TrackingManager.TrackUnity("NotEnoughGoldBuy", new Dictionary<string, object>(){
		                {"amount", goldToFill},
		                {"action", "fill Gold stores"}
		            });
					
					// Crystals are spent before the gold is collected. Both changes go through
					// SubmitCommand, each with its own log text.
					ClientManager.client.userData.SubmitCommand(new SpendCrystalCommand() { amount=costInCrystal, log="Spent "+ costInCrystal +" Crystal to fill Gold stores" });
					ClientManager.client.userData.SubmitCommand(new CollectGoldCommand() { amount=goldToFill, log="Collected "+ goldToFill +" from filling Gold stores" });

					CloseSelf();
				}

			}
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters) {
		int goldToFill = ClientManager.client.userData.resources.gold.GetCapacityLeft();
		
		titleLabel.text = "FILL GOLD STORES";
		titleLabel.Commit();
		descriptionLabel.text = "Use Skylithium Crystal to fill your Gold stores!";
		descriptionLabel.Commit();
		goldAmount.UpdateValue(goldToFill);
		// The displayed price uses the same gold-to-crystal conversion as the purchase.
		buyAmountLabel.text = CodexGeneral.instance.GetCrystalCostByGold(goldToFill).ToString();
		buyAmountLabel.Commit();
		
		TrackingManager.Track("FillGoldStoresLoad", goldToFill);
		TrackingManager.TrackGAEvent("UI", "View Fill Gold Stores", "fill Gold stores", goldToFill);
        TrackingManager.TrackUnity("FillGoldStoresLoad", new Dictionary<string, object>(){
            {"amount", goldToFill},
            {"action", "fill Gold stores"}
        });
		
		OnOpenComplete();
		yield break;
	}
}
