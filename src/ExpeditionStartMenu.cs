/*
 * Lets the player choose one troop and one item for an expedition, then sends them. ProcessOpen
 * fills the labels, seeds one empty troop slot and adds one empty item slot, builds the
 * inventory's temporary item list and draws the slots through RefreshUnitsAndItems. Slot clicks
 * open picker overlays whose callbacks (AddTroop, and UpdateItem with CARRY) fill the first empty
 * slot and redraw. StartExpedition turns the loadout into an ExpeditionDef, takes the chosen
 * troops and items out of the camp and inventory, registers the expedition, and opens the instance
 * menu once this window closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;

public class ExpeditionStartMenu : Window2 {
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh bodyLabel;
	public tk2dTextMesh timeLabel;
	public InputElement closeButton;
	public InputElement startButton;
	public tk2dTextMesh unitsLabel;
	public UnitIndSlotsHorizontal unitSlots;
	public tk2dTextMesh itemLabel;
	public ItemSlotsHorizontal itemSlots;

	private ExpeditionStartMenuParams param;
	/// <summary>
	/// Troop id per slot; -1 marks an empty slot, and only values of 0 or more are read as troops.
	/// </summary>
	private List<int> loadoutTroopIdList = new List<int>();
	/// <summary>
	/// Item per slot, holding a clone with amount 1; null marks an empty slot.
	/// </summary>
	private List<ItemDef> loadoutItemList = new List<ItemDef>();

	protected override void Enable () {
		closeButton.inputAction += HandleinputAction;
		startButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}

	protected override void Disable () {
		closeButton.inputAction -= HandleinputAction;
		startButton.inputAction -= HandleinputAction;		
		background.inputAction -= HandleinputAction;
	}

	/// <summary>
	/// Only clicks on the start or close button act; every other element or action falls through.
	/// </summary>
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if (action == InputElement.InputAction.CLICK) {
			if (element == startButton) {
				StartExpedition();
			} else if (element == closeButton) {
				CloseSelf();
			}
		}
	}

	private void StartExpedition() {
		GlobalAssetManager.GetInstance().HideHintArrow();

		TrainingCampDef trainingCamp = ClientManager.client.userData.village.GetTrainingCamp();

		ExpeditionDef expedition = new ExpeditionDef();

		// Negative ids are skipped so that empty slots never become troops.
		foreach (int unitId in loadoutTroopIdList) {
			if (unitId >= 0) {
				expedition.indTroops.Add(ClientManager.client.userData.village.GetTrainingCamp().GetTroopById(unitId));
			}
		}

		// Starting needs at least one troop and no active expedition with this id; otherwise an
		// alert is shown and nothing is removed from the camp or inventory.
		if (expedition.indTroops.Count > 0 && ClientManager.client.userData.missions.GetActiveExpeditionById(param.expeditionInfo.id) == null) {
			expedition.id = param.expeditionInfo.id;
			expedition.startTime = ClientManager.client.serverAdjustedUTC;
			// Expiry is the start time plus the expedition's time in seconds, so a time of 3600
			// ends one hour after the start.
			expedition.expiryTime = ClientManager.client.serverAdjustedUTC.AddSeconds(param.expeditionInfo.time);

			foreach (UnitIndDef unitDef in expedition.indTroops) {
				ClientManager.client.userData.village.GetTrainingCamp().RemoveTroop(unitDef);
			}

			foreach (ItemDef itemDef in loadoutItemList) {
				if (itemDef != null) {
					expedition.sentItems.Add(itemDef);
					// A stackable item (stack above 1) loses one unit by item id, while a
					// non-stackable one is removed by its inventory id. For a stack of 10, one
					// unit goes and nine stay.
					if (itemDef.GetInfo().stack > 1) {
						ClientManager.client.userData.inventory.RemoveAmountOfItem(itemDef.itemId, 1);
					} else {
						ClientManager.client.userData.inventory.RemoveItemByInventoryId(itemDef.inventoryId);
					}
				}
			}

			ClientManager.client.userData.missions.StartExpedition(expedition);

			// The close callback is set before CloseSelf, so the instance menu opens after this
			// window is gone.
			SetCloseFunc(delegate() {
				WindowManager2.GetInstance().OpenWindowOverlay<ExpeditionInstanceMenu>(new ExpeditionInstanceMenuParams(){expeditionDef = expedition});
			});
			CloseSelf();
		} else {
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams(){title="HOLD UP", message="You need to assign troops to be able to start the Quest!", but1Text="OK"});
		}
	}

	private void OpenTroopInventory() {
		GlobalAssetManager.GetInstance().HideHintArrow();
		// The current id list is passed as existingUnits, and a pick comes back through AddTroop.
		WindowManager2.GetInstance().OpenWindowOverlay<TroopIndListMenu>(new TroopIndListMenuParams(){itemMode=ItemDefMenu.Mode.ATTACH, isAutoClose=true, onDo=AddTroop, isShowRecruit=true, existingUnits=loadoutTroopIdList});
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters) {
		param = parameters as ExpeditionStartMenuParams;
		titleLabel.text = param.expeditionInfo.name.ToUpper();
		titleLabel.Commit();
		// An empty description falls back to the codex's general expedition message.
		if (param.expeditionInfo.description.Length > 0) {
			bodyLabel.text = param.expeditionInfo.description;
		} else {
			bodyLabel.text = Client.Data.Codex.CodexWorld.instance.GetExpeditionMessage();	
		}
		bodyLabel.Commit();
		timeLabel.text = param.expeditionInfo.time.FormatTimeFull();
		timeLabel.Commit();

		TrainingCampDef trainingCamp = ClientManager.client.userData.village.GetTrainingCamp();
		BarracksDef barracks = ClientManager.client.userData.village.GetBarracks();

		// Both buildings are needed for the slot labels; without them the labels are hidden and
		// RefreshUnitsAndItems explains which building is missing.
		if (trainingCamp != null && barracks != null) {
			loadoutTroopIdList = new List<int>();

			int slots = 1;

			for (int i=0 ; i<slots ; i++) {
				loadoutTroopIdList.Add(-1);
			}	

			unitsLabel.text = "SEND TROOP";
			unitsLabel.Commit();


			for (int i=0;i < 1;i++) {
				loadoutItemList.Add(null);
			}

			itemLabel.text = "WITH ITEM";
			itemLabel.Commit();

		} else {
			unitsLabel.gameObject.SetActive(false);
			itemLabel.gameObject.SetActive(false);
		}

		// Builds the temporary list that OpenInventory filters and that a CARRY pick removes items
		// from.
		ClientManager.client.userData.inventory.CreateTemporaryItems();
		RefreshUnitsAndItems ();
		OnOpenComplete();
		yield break;
	}

	private void RefreshUnitsAndItems() {
		List<UnitIndDef> troopList = new List<UnitIndDef>();
		BarracksDef barracks = ClientManager.client.userData.village.GetBarracks();
		TrainingCampDef trainingCamp = ClientManager.client.userData.village.GetTrainingCamp();
		// Barracks is checked first, so with neither building the barracks message is shown.
		if (barracks == null) {
			bodyLabel.text = "You need to build a Village Barracks first so that you can recruit a troop for this quest!";
			bodyLabel.Commit();		
		} else if (trainingCamp == null) {
			bodyLabel.text = "You need to build a Village Camp first so that you can recruit a troop for this quest!";
			bodyLabel.Commit();		
		} else {
			// Ids become troop defs, and -1 becomes null so that the slot draws as empty.
			loadoutTroopIdList.ForEach(delegate(int unitId) {
				if (unitId >= 0) {
					troopList.Add(trainingCamp.GetTroopById(unitId));
				} else {
					troopList.Add(null);
				}
			});

			unitSlots.Init(troopList, UnitIndIcon.Mode.DETACH, UpdateTroop);
		}

		itemSlots.Init(loadoutItemList, ItemDefMenu.Mode.ATTACH, UpdateItem);
	}

	private void OpenInventory() {
		List<ItemDef> items = ClientManager.client.userData.inventory.temporaryItems.FindAll(obj => obj.GetInfo().type == Client.Data.Codex.ItemInfo.Type.Usable);

		WindowManager2.GetInstance().OpenWindowOverlay<ItemListMenu>(new ItemListMenuParams(){filterType=ItemListMenu.FilterType.EXPEDITION_SEND, itemMode=ItemDefMenu.Mode.CARRY, isAutoClose=true, onDo=UpdateItem, isShowMarket=true, existingItems=loadoutItemList});
	}

	private void UpdateItem(ItemDefMenu.Action action, ItemDef itemDef) {
		if (action == ItemDefMenu.Action.DETACH) {
			// The item is matched by reference, then null is appended so the slot count stays the
			// same.
			for (int i=0 ; i<loadoutItemList.Count ; i++) {
				if (loadoutItemList[i] == itemDef) {
					loadoutItemList.RemoveAt(i);
					loadoutItemList.Add(null);
					break;
				}
			}
			ClientManager.client.userData.inventory.CreateTemporaryItems();
		} else if (action == ItemDefMenu.Action.ATTACH) {
			OpenInventory();
		} else if (action == ItemDefMenu.Action.CARRY) {
			// limitPerAttack of 0 means no limit. With a limit of 1 and one copy already in the
			// loadout, 1 >= 1 shows the alert.
			int numAlreadyCarrying = loadoutItemList.FindAll(obj => obj != null && obj.itemId == itemDef.itemId).Count;
			Client.Data.Codex.ItemInfo itemInfo = itemDef.GetInfo();

			if (itemInfo.limitPerAttack > 0 && numAlreadyCarrying >= itemInfo.limitPerAttack) {
				WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams(){title="OOPS", message="You can only carry "+itemInfo.limitPerAttack+" "+itemInfo.name+(itemInfo.limitPerAttack>1? itemInfo.plural : string.Empty)+" per attack.", but1Text="OK"});
			} else {

				for (int i=0 ; i<loadoutItemList.Count ; i++) {
					if (loadoutItemList[i] == null) {
						// The first empty slot gets a one-unit clone, and the picked item leaves
						// the temporary list. With no empty slot nothing is placed, but the picker
						// still closes.
						ItemDef carryingItemDef = itemDef.Clone();
						carryingItemDef.amount = 1;
						loadoutItemList[i] = carryingItemDef;

						ClientManager.client.userData.inventory.RemoveTemporaryItem(itemDef);
						break;
					}
				}

				WindowManager2.GetInstance().CloseWindow();
			}
		}
		RefreshUnitsAndItems ();
	}

	private void AddTroop(ItemDefMenu.Action action, ItemDef itemDef) {
		if (action == ItemDefMenu.Action.CARRY) {
			for (int i=0 ; i<loadoutTroopIdList.Count ; i++) {
				if (loadoutTroopIdList[i] == -1) {
					// The slot takes itemDef.damage cast to int as the troop id.
					loadoutTroopIdList[i] = (int)itemDef.damage;
					break;
				}
			}

			WindowManager2.GetInstance().CloseWindow();
		}

		RefreshUnitsAndItems ();
	}

	private void UpdateTroop(UnitIndDefSmallMenu.Action action, UnitIndDef unitIndDef) {
		// A null troop means an empty slot was clicked, so the picker opens. Otherwise the troop
		// is dropped and -1 is appended to keep the slot count.
		if (unitIndDef == null) {
			OpenTroopInventory();
		} else {
			for (int i=0 ; i<loadoutTroopIdList.Count ; i++) {
				if (loadoutTroopIdList[i] == unitIndDef.id) {
					loadoutTroopIdList.RemoveAt(i);
					loadoutTroopIdList.Add(-1);
					break;
				}
			}
		}

		RefreshUnitsAndItems ();
	}
}
