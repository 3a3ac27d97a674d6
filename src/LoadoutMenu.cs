/*
 * Runs the pre-battle loadout screen, with one row of troop slots and one row of item slots sized
 * by the player's current level and filled from the previous loadout. ProcessOpen builds
 * loadoutTroopIdList, where -1 marks an empty slot, and loadoutItemList, where null marks one;
 * RefreshItems then pushes both into the slot widgets. Slot taps come back to UpdateTroop or
 * UpdateItem, which open a picker overlay (ATTACH), empty a slot (DETACH) or fill one from the
 * picker (CARRY), and then refresh. The OK button runs PlayGame, which copies the filled slots
 * into GameSceneSettings and the profile before calling the caller's attackFunc.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Client.Data;
using Client.Data.Codex;
using Client;

public class LoadoutMenuParams : Window2Params
{
	/// <summary>
	/// Called by PlayGame after the loadout has been stored; it is skipped when null.
	/// </summary>
	public Action attackFunc;
}

public class LoadoutMenu : Window2
{
	public tk2dTextMesh titleLabel;
	[HideInInspector]
	public List<int> loadoutTroopIdList = new List<int>();
	/// <summary>
	/// One entry per item slot, null when empty; ProcessOpen sizes it to itemSlots and UpdateItem
	/// only replaces, or removes and re-appends, entries, so the length stays fixed.
	/// </summary>
	public List<ItemDef> loadoutItemList = new List<ItemDef>();
	public InputElement closeButton;
	public InputElement okButton;
	public List<ItemDef> tempList;
	public tk2dTextMesh troopsLabel;
	public tk2dTextMesh itemsLabel;
	public ItemSlotsHorizontal itemSlots;
	public tk2dTextMesh unitsLabel;
	public IconSlotsGrid unitSlots;

	private LoadoutMenuParams param;

	protected override void Enable()
	{
		// Each subscription here has a matching removal in Disable; keeping them paired stops a
		// hidden menu from reacting to input or camp updates.
		closeButton.inputAction += HandleinputAction;
		okButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;

		// The camp can be missing, so its update event is only hooked when it exists; each update
		// redraws the slots through RefreshItems.
		TrainingCampDef camp = ClientManager.client.userData.village.GetTrainingCamp();
		if (camp != null) camp.onUpdated += HandleOnTrainingCampUpdated;
	}

	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		okButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;

		TrainingCampDef camp = ClientManager.client.userData.village.GetTrainingCamp();
		if (camp != null) camp.onUpdated -= HandleOnTrainingCampUpdated;
	}
	
	/// <summary>
	/// Only PRESSED acts, and only for the close and OK buttons; background input reaches this
	/// handler but matches neither branch.
	/// </summary>
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// Hack for disabling hint arrow inputs so it doesn't steal focus and break tutorials
		if (GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
		{
			return;
		}

		if (action == InputElement.InputAction.PRESSED)
		{
			if (element == closeButton)
			{
				CloseSelf();
			}
			else if (element == okButton)
			{
				PlayGame();
			}
		}
	}

	private void HandleOnTrainingCampUpdated()
	{
		RefreshItems();
	}

	private void PlayGame ()
	{
		// The shared lists are cleared first, so only this call's selection reaches the game
		// scene.
		GameSceneSettings.loadoutItems.Clear();
		List<int> loadoutIdList = new List<int>();
		// Empty slots are dropped, so for slots [A, null] only A's id is saved and carried.
		loadoutItemList.ForEach(delegate(ItemDef item) { 
			if (item != null) 
			{
				loadoutIdList.Add(item.itemId);
				GameSceneSettings.loadoutItems.Add(item);
			}
		});
		
		ClientManager.client.userData.profile.SetLoadoutItems(loadoutIdList);
		
		GameSceneSettings.loadoutTroops.Clear();
		foreach(int unitId in loadoutTroopIdList)
		{
			// Negative ids mark empty slots and are skipped; each filled id is resolved to its
			// troop object through the camp.
			if (unitId >= 0)
			{
				TrainingCampDef camp = ClientManager.client.userData.village.GetTrainingCamp();
				GameSceneSettings.loadoutTroops.Add(camp.GetTroopById(unitId));
			}
		}
		// The troop id list is saved whole, -1 entries included, while the item ids above were
		// saved without empties.
		ClientManager.client.userData.profile.SetLoadoutIndTroops(loadoutTroopIdList);
		
		if (param.attackFunc != null)
		{
			param.attackFunc();
		}
	}

	private void OpenInventory ()
	{
		GlobalAssetManager.GetInstance().HideHintArrow();

		List<ItemDef> tempList =  ClientManager.client.userData.inventory.temporaryItems.FindAll(delegate(ItemDef obj) {  return obj.GetInfo().type == Client.Data.Codex.ItemInfo.Type.Usable;});
		// The picker receives the current slots as existingItems and reports a chosen item back
		// through UpdateItem with the CARRY action.
		WindowManager2.GetInstance().OpenWindowOverlay<ItemListMenu>(new ItemListMenuParams() 
		                                                         { 
			filterType = ItemListMenu.FilterType.USABLE,
			itemMode = ItemDefMenu.Mode.CARRY,
			isAutoClose = true,
			onDo = UpdateItem,
			isShowMarket = true,
			existingItems = loadoutItemList
		});
	}

	private void OpenTroopInventory ()
	{
		GlobalAssetManager.GetInstance().HideHintArrow();

		// The troop picker follows the same pattern: it receives the id list and answers through
		// UpdateTroop.
		WindowManager2.GetInstance().OpenWindowOverlay<TroopIndListMenu>(new TroopIndListMenuParams() 
		                                                                 { 
			itemMode = ItemDefMenu.Mode.CARRY,
			isAutoClose = true,
			onDo = UpdateTroop,
			isShowRecruit = true,
			existingUnits = loadoutTroopIdList
		});
	}

	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		param = parameters as LoadoutMenuParams;
		
		TrainingCampDef camp = ClientManager.client.userData.village.GetTrainingCamp();
		BarracksDef barracks = ClientManager.client.userData.village.GetBarracks();
		// Troop slots need both a barracks and a training camp; without either, the list is not
		// rebuilt here and RefreshItems shows a build message in troopsLabel.
		if (camp != null && barracks != null)
		{
			// Rebuilds one entry per party slot by position, keeping a saved id only if the camp
			// still has that troop. Example with 3 slots and saved ids [5, 9], where troop 9 is
			// gone: [5, -1, -1].
			if(ClientManager.client.userData.resources.xpStatus.currentLevel.partySlots > 0)
			{
				loadoutTroopIdList = new List<int>();
				List<int> previousLoadoutTroopIdList = new List<int>(ClientManager.client.userData.profile.previousLoadoutIndTroops);
				for(int i=0; i<ClientManager.client.userData.resources.xpStatus.currentLevel.partySlots; i++)
				{
					if (i < previousLoadoutTroopIdList.Count)
					{
						UnitIndDef troop = ClientManager.client.userData.village.GetTrainingCamp().GetTroopById(previousLoadoutTroopIdList[i]);
						if (troop != null)
						{
							loadoutTroopIdList.Add(previousLoadoutTroopIdList[i]);
						}
						else
						{
							loadoutTroopIdList.Add(-1);
						}
					}
					else
					{
						loadoutTroopIdList.Add(-1);
					}
				}
			}
			int numTroopSlots = ClientManager.client.userData.resources.xpStatus.currentLevel.partySlots;
			// Reads BATTLE TROOP for one slot and BATTLE TROOPS for more.
			troopsLabel.text = ("Battle Troop"+(numTroopSlots > 1 ? "s" : string.Empty)).ToUpper();
			troopsLabel.Commit();
		}
		else
		{
			unitsLabel.gameObject.SetActive(false);
		}
	
		if (ClientManager.client.userData.resources.xpStatus.currentLevel.itemSlots > 0)
		{
			loadoutItemList = new List<ItemDef>();
			List<int> previousLoadoutIdList = new List<int>(ClientManager.client.userData.profile.previousLoadoutItems);
			for(int i=0; i<ClientManager.client.userData.resources.xpStatus.currentLevel.itemSlots; i++)
			{
				int existingItemId = -1;
				// Each slot takes the last saved id, scanning from the end, whose item is still in
				// the inventory, then removes it from the working copy so later slots cannot take
				// the same entry. Example with 3 slots and saved [401, 650], both owned: the slots
				// become 650, 401, null.
				for(int j=previousLoadoutIdList.Count-1; j>=0 ; j--)
				{
					// Only worry about items that are available 
					if (ClientManager.client.userData.inventory.GetAmountOfItem(previousLoadoutIdList[j]) > 0) 
					{
						existingItemId = previousLoadoutIdList[j];
						previousLoadoutIdList.RemoveAt(j);
						break;
					}
				}
				
				if (existingItemId > -1) 
				{
					// The restored entry carries only its item id.
					loadoutItemList.Add(new ItemDef() { itemId = existingItemId});
				}
				else
				{
					loadoutItemList.Add(null);
				}
			}

			// Only create temporary slots after init
			ClientManager.client.userData.inventory.CreateTemporaryItems();

			int numSlots = ClientManager.client.userData.resources.xpStatus.currentLevel.itemSlots;
			itemsLabel.text = ("Battle Item"+(numSlots > 1 ? "s" : string.Empty)).ToUpper();
			itemsLabel.Commit();
		}
		else
		{
			itemsLabel.gameObject.SetActive(false);
		}

		RefreshItems();

		// Shown once per device: the PlayerPrefs flag is set as soon as the dialogue opens, and
		// the hint arrow follows when the dialogue's OK callback runs.
		if (ClientManager.client.userData.resources.xpStatus.previousLevel.itemSlots == 0)
		{
			// First time gaining item slot, show tutorial
			if (ClientManager.client.userData.resources.xpStatus.currentLevel.itemSlots == 1 && PlayerPrefs.GetInt("hasDonetut_LU_I", 0) == 0)
			{
				DialogueManager.ShowDialogue("LU_I", "OK", ScaleAlignment.CENTER, delegate {
					ShowItemHint();
				});
				PlayerPrefs.SetInt("hasDonetut_LU_I", 1);
			}
		}
		// The troop tutorial also needs a camp with at least one occupant for the arrow to lead
		// to.
		if (ClientManager.client.userData.resources.xpStatus.previousLevel.partySlots == 0)
		{
			// First time gaining party slot, show tutorial
			if (ClientManager.client.userData.resources.xpStatus.currentLevel.partySlots == 1 && PlayerPrefs.GetInt("hasDonetut_LU_T", 0) == 0 && ClientManager.client.userData.village.GetTrainingCamp() != null && ClientManager.client.userData.village.GetTrainingCamp().occupants.Count > 0)
			{
				DialogueManager.ShowDialogue("LU_T", "OK", ScaleAlignment.CENTER, delegate {
					ShowTroopHint();
				});
				PlayerPrefs.SetInt("hasDonetut_LU_T", 1);
			}
		}
		
		OnOpenComplete();

		// Players with creator privilege also get a cheat overlay on top of the loadout.
		if(ClientManager.client.isLoggedIn && ClientManager.client.User.creatorPrivilege > 0)
		{
			WindowManager2.GetInstance().OpenWindowOverlay<CheatLoadoutMenu>();
		}

		yield break;
	}

	private void ShowItemHint()
	{
		// Points at the first item slot, so at least one slot icon must exist when the dialogue
		// closes.
		GlobalAssetManager.GetInstance().ShowHintArrow(itemSlots.GetItemIcons()[0].inputElement, HintArrow.DELAY, itemSlots.GetItemIcons()[0].transform, HintArrow.Rotation.RIGHT, new Vector3(-16f, 0, 0), new Vector3(2f, 0f, 0), Vector3.one);
	}
	
	private void ShowTroopHint()
	{
		// Do this to disable the plus or cross on the unit slot
		for(int a=0; a<loadoutTroopIdList.Count; a++)
		{
			loadoutTroopIdList[a] = -1;
		}
		// Redraws so the first unit slot appears empty before the arrow points at it.
		RefreshItems();

		GlobalAssetManager.GetInstance().ShowHintArrow(unitSlots.GetItemIcons()[0].inputElement, HintArrow.DELAY, unitSlots.GetItemIcons()[0].transform, HintArrow.Rotation.RIGHT, new Vector3(-16f, 0, 0), new Vector3(2f, 0f, 0), Vector3.one);
	}

	private void RefreshItems()
	{
		List<ItemDef> troopIconList = new List<ItemDef>();
		
		BarracksDef barracks = ClientManager.client.userData.village.GetBarracks();
		TrainingCampDef camp = ClientManager.client.userData.village.GetTrainingCamp();
		
		// Without a barracks or camp, the label shows the reason and the unit slots are left as
		// they were; item slots are refreshed in every case.
		if (barracks == null)
		{
			troopsLabel.text = "You need to build a Village Barracks first!";
			troopsLabel.Commit();
		}
		else if (camp == null)
		{
			troopsLabel.text = "You need to build a Village Camp first!";
			troopsLabel.Commit();
		}
		else
		{
			loadoutTroopIdList.ForEach(delegate(int unitId) { 
				if (unitId >= 0) 
				{
					// Troops are shown through the item-slot widget as ItemDefs with this fixed
					// itemId and the troop id stored in damage; UpdateTroop reads the id back with
					// (int)itemDef.damage.
					troopIconList.Add(new ItemDef(){itemId = 139, damage = unitId});
				}
				else
				{
					troopIconList.Add(null);
				}
			});

			unitSlots.Init(troopIconList, ItemDefMenu.Mode.ATTACH, UpdateTroop, false);
		}

		itemSlots.Init(loadoutItemList, ItemDefMenu.Mode.ATTACH, UpdateItem, false);
	}
	
	private void UpdateTroop(ItemDefMenu.Action action, ItemDef itemDef)
	{
		if (action == ItemDefMenu.Action.DETACH)
		{
			// Removes the first slot holding this troop and appends -1, so the count stays equal
			// to the party slots: detaching 5 from [5, 9, -1] gives [9, -1, -1].
			for(int i=0; i<loadoutTroopIdList.Count; i++)
			{
				if (loadoutTroopIdList[i] == (int)itemDef.damage)
				{
					loadoutTroopIdList.RemoveAt(i);
					loadoutTroopIdList.Add(-1);
					break;
				}
			}
		}
		else if (action == ItemDefMenu.Action.ATTACH)
		{
			OpenTroopInventory();
		}
		else if (action == ItemDefMenu.Action.CARRY)
		{
			// See if we're exceeding max capacity for this item
			UnitInfo.Type unitType = ClientManager.client.userData.village.GetTrainingCamp().GetTroopById((int)itemDef.damage).type;
			// Counts chosen troops of the same unit type; a limitPerAttack of 0 means no limit.
			// With a limit of 1 and one Champion already chosen, a second Champion gets the alert
			// instead of a slot.
			int amountInLoadout = loadoutTroopIdList.FindAll(delegate(int obj) {  return obj >= 0 && ClientManager.client.userData.village.GetTrainingCamp().GetTroopById(obj).type == unitType;}).Count;

			UnitInfo info = CodexUnits.instance.Get(unitType);
			if (info.limitPerAttack > 0 && amountInLoadout >= info.limitPerAttack)
			{
				string pluralS = info.limitPerAttack > 1 ? "s" : string.Empty;
				WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams() 
				                                                          { 
					title = "OOPS",
					message = "You can only bring " + info.limitPerAttack + " " + info.name + pluralS +" per attack.",
					but1Text = "OK"
				});
			}
			else
			{
				// The troop goes into the first empty slot; if none is empty, no slot changes but
				// CloseWindow is still called.
				for(int i=0; i<loadoutTroopIdList.Count; i++)
				{
					if (loadoutTroopIdList[i] == -1)
					{
						loadoutTroopIdList[i] = (int)itemDef.damage;
						break;
					}
				}
				
				WindowManager2.GetInstance().CloseWindow();
			}
		}

		// Refresh!
		RefreshItems();
	}
	
	private void UpdateItem(ItemDefMenu.Action action, ItemDef itemDef)
	{
		if (action == ItemDefMenu.Action.DETACH)
		{
			// Removes the slot holding this ItemDef and appends null, so filled slots shift left
			// and the length is kept; the inventory's temporary items are then rebuilt.
			for(int i=0; i<loadoutItemList.Count; i++)
			{
				if (loadoutItemList[i] == itemDef)
				{
					loadoutItemList.RemoveAt(i);
					loadoutItemList.Add(null);
					break;
				}
			}

			ClientManager.client.userData.inventory.CreateTemporaryItems();
		}
		else if (action == ItemDefMenu.Action.ATTACH)
		{
			OpenInventory();
		}
		else if (action == ItemDefMenu.Action.CARRY)
		{
			// See if we're exceeding max capacity for this item
			int amountInLoadout = loadoutItemList.FindAll(delegate(ItemDef obj) {  return obj != null && obj.itemId == itemDef.itemId;}).Count;

			// The count is by itemId across all slots, and a limitPerAttack of 0 disables the
			// check; the alert appends info.plural only when the limit is above 1.
			ItemInfo info = itemDef.GetInfo();
			if (info.limitPerAttack > 0 && amountInLoadout >= info.limitPerAttack)
			{
				string pluralS = info.limitPerAttack > 1 ? info.plural : string.Empty;
				WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams() 
				                                                          { 
					title = "OOPS",
					message = "You can only carry " + info.limitPerAttack + " " + info.name + pluralS +" per attack.",
					but1Text = "OK"
				});
			}
			else
			{
				for(int i=0; i<loadoutItemList.Count; i++)
				{
					// Create copy of temporary item so we don't destroy it in inventory
					// Remove temporary item from inventory so we can't select it anymore
					if (loadoutItemList[i] == null)
					{
						// Each slot holds a one-unit copy, so the same item id can fill several
						// slots up to its limit.
						ItemDef shallowClone = itemDef.Clone();
						shallowClone.amount = 1;
						loadoutItemList[i] = shallowClone;
						ClientManager.client.userData.inventory.RemoveTemporaryItem(itemDef);
						break;
					}
				}
		
				WindowManager2.GetInstance().CloseWindow();
			}
		}
		
		// Refresh!
		RefreshItems();
	}
}
