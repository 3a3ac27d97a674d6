/*
 * Shows the result of a won mine attack and grants its rewards. ProcessOpen fills the labels from
 * the AttackReport and builds the reward list from the report's items, plus gold and crystal
 * entries. It also applies any gate device and troop upgrades and opens notice windows for them.
 * Closing adds every reward to the inventory and loads the Map scene, but only if there is room
 * for all of them. Without room, the player can open the inventory to clear space, and the reward
 * rows are redrawn afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class GameCompleteAttackMenuParams : Window2Params {
	public AttackReport attackReport;
}

public class GameCompleteAttackMenu : Window2 {
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh percentLabel;
	public tk2dTextMesh mineGoldLabel;
	public tk2dTextMesh xpEarnedLabel;
	public tk2dTextMesh trophyChangedLabel;
	public InputElement closeButton;
	public ItemSlotsHorizontal itemSlots;
	public UnitIndSlotsHorizontal troopSlots;

	private GameCompleteAttackMenuParams param;
	/// <summary>
	/// Holds the rewards still to be granted. Entries removed through SELL_ALL are not added to the
	/// inventory.
	/// </summary>
	private List<ItemDef> items;

	protected override void Enable () {
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}

	protected override void Disable () {
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if (action == InputElement.InputAction.CLICK) {
			if (element == closeButton) {
				ReturnToMainMenu();
			}
		}
	}

	private void ReturnToMainMenu() {
		// Rewards are granted all or nothing: either every entry is added or none is.
		bool hasRoomForItems = ClientManager.client.userData.inventory.CheckRoomForItems(items);
		
		if (hasRoomForItems) {
			items.ForEach(obj => {
				Debug.Log("ADD - "+obj.GetInfo().name);
				ClientManager.client.userData.inventory.AddItem(obj);
			});
			
			SceneLoader.GetInstance().LoadScene("Map");
		} else {
			// The first button opens the inventory in clearing mode, and the second button only
			// closes the alert.
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams(){ title="HOLD UP", message="You don't have enough space in your inventory. Either sell existing items or the ones you've just earned", but1Text="INVENTORY", but1Colour=Color.white, but1Func=OpenInventory, but2Text="BACK", but2Colour=Color.white });
		}
	}

	private void OpenInventory() {
		// RefreshItems is passed as the close function, so the reward rows redraw after the
		// inventory closes.
		WindowManager2.GetInstance().OpenWindowOverlay<InventoryStandaloneMenu>(new InventoryStandaloneMenuParams(){itemMode=ItemDefMenu.Mode.CLEARING, closeFunc=RefreshItems});
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters) {
		param = parameters as GameCompleteAttackMenuParams;
		titleLabel.text = GameSceneSettings.defenceUserId.ToUpper()+"'S\n MINE LOOTED!";
		titleLabel.Commit();
		percentLabel.text = "Defences destroyed: "+param.attackReport.percentageDestroyed+"%";
		percentLabel.Commit();
		mineGoldLabel.text = param.attackReport.goldLooted.ToString();
		trophyChangedLabel.text = "+"+param.attackReport.attackerResult.trophyChange;
		trophyChangedLabel.Commit();
		items = new List<ItemDef>();
		// The report's items are copied, so later removals leave the report unchanged.
		items.AddRange(param.attackReport.attackerResult.items);			


		int goldAmount = param.attackReport.attackerResult.resources.gold.GetAmount();
		// Gold and crystal become reward entries only when their amount is positive, with itemId
		// 100 for gold and 101 for crystal.
		if (goldAmount > 0) {
			items.Add(new ItemDef(){itemId=100, amount=goldAmount});
		}
		int crystalAmount = param.attackReport.attackerResult.resources.crystal.GetAmount();
		if (crystalAmount > 0) {
			items.Add(new ItemDef(){itemId=101, amount=crystalAmount});
		}
		
		xpEarnedLabel.text = param.attackReport.attackerResult.xp.ToString();
		xpEarnedLabel.Commit();

		RefreshItems();

		// Upgrades the gate device in region "b", then reads its new level back to show in the
		// notice.
		if (param.attackReport.isDevicesUpgraded) {
			ClientManager.client.userData.defences.GetDefenceByRegion("b").UpgradeDefenceType(PlaceableInfo.Type.GateDevice);
			List<PlaceableDef> placeables = new List<PlaceableDef>();
			placeables.Add(new PlaceableDef(){type=PlaceableInfo.Type.GateDevice, isUpgraded=true, level=ClientManager.client.userData.defences.GetDefenceByRegion("b").data.placeables.Find(obj=>obj.type == PlaceableInfo.Type.GateDevice).level});
			WindowManager2.GetInstance().OpenWindowOverlay<DefenceUpgradedMenu>(new DefenceUpgradedMenuParams(){placeables=placeables});
		}

		// Each upgraded troop is looked up by id in the camp and upgraded only if CanUpgrade
		// allows it. The notice receives a clone of the troop.
		foreach (UnitIndDef troop in param.attackReport.troopsUpgraded) {
			UnitIndDef currentTroop = ClientManager.client.userData.village.GetTrainingCamp().GetTroopById(troop.id);

			if (currentTroop.CanUpgrade()) {
				currentTroop.Upgrade();

				WindowManager2.GetInstance().OpenWindowOverlay<TroopUpgradedMenu>(new TroopUpgradedMenuParams(){troop=currentTroop.Clone()});
			}
		}

		OnOpenComplete();
		yield break;
	}

	private void RefreshItems() {
		// An empty reward list hides the item row instead of initialising it.
		if (items.Count > 0) {
			itemSlots.Init(items, ItemDefMenu.Mode.NEW, UpdateItem, false);
		} else {
			itemSlots.gameObject.SetActive(false);
		}

		// The troop row shows the report's troop summary, or is hidden if that summary is empty.
		if (param.attackReport.GetTroopsSummary().Count > 0) {
			troopSlots.Init(param.attackReport.GetTroopsSummary(), UnitIndIcon.Mode.VIEW);
		} else {
			troopSlots.gameObject.SetActive(false);
		}
	}

	private void UpdateItem(ItemDefMenu.Action action, ItemDef itemDef) {
		// SELL_ALL drops that entry from the rewards. Any other action only redraws.
		if (action == ItemDefMenu.Action.SELL_ALL) {
			items.Remove(itemDef);
		}

		RefreshItems();
	}
}
