/*
 * Shows what a finished expedition brought back (loot, bonus items, returned sent items and
 * returning troops) and lets the player collect it all, or collect and send the same expedition
 * again. ProcessOpen binds the result's own lists, builds the resend slot list, opens popups for
 * bonus items and a levelled-up troop, and reports mission progress. Grid callbacks and bonus
 * popups edit those lists and call RefreshItems. CollectItemsandClose checks camp and inventory
 * room, moves troops into the camp and collects every item. On resend it starts a copy of the
 * expedition with the returned troops and one carried item before closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;



public class ExpeditionResultMenuParams : Window2Params
{
	/// <summary>
	/// The finished expedition; its result supplies every list and troop this window shows.
	/// </summary>
	public ExpeditionDef expedition;
	public string message = string.Empty;
    public RedeemGiftPackResultMenu.CollectionMode collectionMode;
    public Action<List<ItemDef>> onAddItemsFunc;
	public Action<ItemDefMenu.Action, ItemDef> onDoFunc;
}

public class ExpeditionResultMenu : Window2
{
    public enum CollectionMode
    {
        IMMEDIATE,
        DEFERRED
    }

    public tk2dTextMesh titleLabel;
	public InputElement okButton;
    public InputElement collectResendButton;

	public ItemSlotsHorizontal itemsGrid;
	public ItemSlotsHorizontal bonusItemsGrid;
	public ItemSlotsHorizontal returnedItemsGrid;
    public UnitIndSlotsHorizontal troopsGrid;

	public GameObject lootInfo;
	public GameObject bonusInfo;

    /// <summary>
    /// This list and the returned and bonus lists are assigned the result's lists directly in
    /// ProcessOpen, so removals here also remove entries from the expedition result itself.
    /// </summary>
    private List<ItemDef> lootSackItemList = new List<ItemDef>();
    private List<ItemDef> returnedItemList = new List<ItemDef>();
	/// <summary>
	/// Holds the restarted expedition so the close callback can open its instance window.
	/// </summary>
	private ExpeditionDef newExpedition;
	/// <summary>
	/// Slots for the item to carry on a resend, used only when nothing came back. A null entry is
	/// an empty slot, shown in ATTACH mode.
	/// </summary>
	private List<ItemDef> newSendItemList = new List<ItemDef>();
    private List<ItemDef> bonusItemList = new List<ItemDef>();
    private ExpeditionResultMenuParams param;

    public ExpeditionResultMenu()
    {
    }

    protected override void Enable()
    {
        okButton.inputAction += HandleinputAction;
        collectResendButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;
    }

    protected override void Disable()
    {
        okButton.inputAction -= HandleinputAction;
        collectResendButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
    }

    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.DOWN)
        {
            if (element == okButton)
            {
				CollectItemsandClose(false);
            }
            else if(element == collectResendButton)
            {
				CollectItemsandClose(true);
            }
        }
    }

    /// <summary>
    /// Example: two rewards and one sent item report one sent-item event, then one event per
    /// reward, classed as common dragon, rare dragon or other item. With no rewards, nothing about
    /// the sent items is reported.
    /// </summary>
    private void ProcessRewardItems(List<ItemDef> itemList, List<ItemDef> sentItemList)
    {
        if(itemList.Count > 0)
        {
            foreach(ItemDef sent in sentItemList)
            {
                ClientManager.client.userData.missions.ProgressOnRequirementEvent(Requirement.Type.ExpeditionRewardBySentItem, string.Empty, sent.itemId, 1);
            }
        }

        foreach(ItemDef gift in itemList)
        {
            if(gift.IsCommonDragon())
            {
                ClientManager.client.userData.missions.ProgressOnRequirementEvent(Requirement.Type.ExpeditionRewardCommonDragon, string.Empty, gift.itemId, 1);
            }
            else if(gift.IsRareDragon())
            {
                ClientManager.client.userData.missions.ProgressOnRequirementEvent(Requirement.Type.ExpeditionRewardRareDragon, string.Empty, gift.itemId, 1);
            }
            else
            {
                ClientManager.client.userData.missions.ProgressOnRequirementEvent(Requirement.Type.ExpeditionRewardItem, string.Empty, gift.itemId, 1);
            }
        }
    }

    private void CollectItemsandClose(bool isResend)
    {
        // Room is checked for all returned troops at once. A resend skips this check because the
        // troops leave again with the new expedition.
        bool canAddTroops = ClientManager.client.userData.village.GetTrainingCamp().CanAddTroops(param.expedition.result.indTroopsReturned.Count);
        // A resend can't start while an expedition with the same id is active, so the request
        // falls back to a plain collect, which then needs camp room.
        if (isResend && ClientManager.client.userData.missions.GetActiveExpeditionById(param.expedition.id) != null)
        {
            isResend = false;
        }

        if ( isResend == false &&  canAddTroops == false)
        {
            WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>( new AlertMenuParams()
            {
				title = "Oops!",
				message = "Your Camp doesn't have room for the returning troops!  Send them out on another mini quest for now, and upgrade your camp.",
				but1Text = "OK",
			});
			return;
        }

        // Loot, bonus and returned items are checked together, so the inventory must have room for
        // all three.
        List<ItemDef> itemList = new List<ItemDef>();
        itemList.AddRange(lootSackItemList);
		itemList.AddRange(bonusItemList);
        itemList.AddRange(returnedItemList);

        if(ClientManager.client.userData.inventory.CheckRoomForItems(itemList) == false)
        {
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
            {
				title = "HOLD UP",
				message = "You don't have enough space in your inventory. Either sell existing items or the ones you've just got",
				but1Text = "INVENTORY",
				but1Colour = Color.white,
				but1Func = OpenInventory,
				but2Text = "BACK",
				but2Colour = Color.white
			});
			return;
        }
        // If CanCollectItems is false, nothing further happens and the window stays open.
        if (ClientManager.client.userData.inventory.CanCollectItems(itemList) == true)
        {
			// Troops enter the camp only on a successful result without a resend, one at a time
			// while the camp accepts another. A copy of the list is consumed, so the result's own
			// list is left unchanged.
			if(param.expedition.result.type == ExpeditionResult.Type.Success && isResend == false)
			{
				var returningTroops = new List<UnitIndDef>(param.expedition.result.indTroopsReturned);
				var trainingCamp = ClientManager.client.userData.village.GetTrainingCamp();
				while(trainingCamp.CanAddTroops(1) && returningTroops.Count > 0)
				{
					trainingCamp.AddTroop(returningTroops[0]);
					returningTroops.RemoveAt(0);
				}
			}

            // Completion is reported and missions are checked before the items are collected.
            ClientManager.client.userData.missions.ProgressOnRequirementEvent(Requirement.Type.ExpeditionCompleted, string.Empty, param.expedition.id, 1);
            ClientManager.client.userData.missions.TriggerCheck();

            lootSackItemList.ForEach(obj => ItemDef.CollectItem(obj, "Redeeming expedition ID:" + param.expedition.id));
			bonusItemList.ForEach(obj => ItemDef.CollectItem(obj, "Redeeming expedition ID:" + param.expedition.id));
			int returnedItemInventoryId = -1;
			// Only the inventory id from the last returned item is kept. It stays -1 when no
			// returned item is collected, and the resend branch below uses it to find that exact
			// item.
			returnedItemList.ForEach(obj =>  returnedItemInventoryId = ItemDef.CollectItem(obj, false, "Redeeming expedition ID:" + param.expedition.id));
            
            if (isResend)
            {
                // The new run copies the id, starts at the server-adjusted current time and
                // expires after the info's time in seconds. Example: a 3600-second expedition
                // started at t expires at t + 3600 s.
                var sameExpedition = new ExpeditionDef();
				sameExpedition.id = param.expedition.id;
				sameExpedition.startTime = ClientManager.client.serverAdjustedUTC;
				sameExpedition.expiryTime = ClientManager.client.serverAdjustedUTC.AddSeconds(sameExpedition.GetInfo().time);
                sameExpedition.indTroops = param.expedition.result.indTroopsReturned;
				
                List<ItemDef> itemDefList = new List<ItemDef>();
                if(returnedItemList.Count > 0)
                {
                    foreach(ItemDef itemDef in returnedItemList)
                    {
                        ItemDef existingItemDef;
						// A known inventory id picks the exact item just collected; otherwise the
						// first unequipped item with the same item id is used.
						if(returnedItemInventoryId > -1)
						{
							existingItemDef = ClientManager.client.userData.inventory.FindItemByInventoryId(returnedItemInventoryId);
						}
						else
						{
							existingItemDef = ClientManager.client.userData.inventory.GetUnequippedItemById(itemDef.itemId);
						}
						
                        if(existingItemDef != null)
                        {
                            // One unit of the found item is carried. Stackable items lose one unit
                            // by item id, and single items are removed by inventory id.
                            existingItemDef = existingItemDef.Clone();
                            existingItemDef.amount = 1;
                            itemDefList.Add(existingItemDef);

							if(existingItemDef.GetInfo().stack > 1)
							{
								ClientManager.client.userData.inventory.RemoveAmountOfItem(existingItemDef.itemId, existingItemDef.amount);
							}
							else
							{
								ClientManager.client.userData.inventory.RemoveItemByInventoryId(existingItemDef.inventoryId);
							}
                        }
                    }
                }
                else if(newSendItemList.Count > 0)
                {
                    // When nothing came back, the items the player put in the slots are carried
                    // instead, and null empty slots are skipped.
                    foreach (ItemDef existingItemDef in newSendItemList)
                    {
                        if (existingItemDef != null)
                        {
                            itemDefList.Add(existingItemDef);

							if(existingItemDef.GetInfo().stack > 1)
							{
								ClientManager.client.userData.inventory.RemoveAmountOfItem(existingItemDef.itemId, 1);
							}
							else
							{
								ClientManager.client.userData.inventory.RemoveItemByInventoryId(existingItemDef.inventoryId);
							}
                        }
                    }
                }

				sameExpedition.sentItems = itemDefList;

				// Checked again here. Only when no run with this id is active does the new one
				// start, with the close callback set to open its instance window.
				if(ClientManager.client.userData.missions.GetActiveExpeditionById(sameExpedition.id) == null)
                {
					ClientManager.client.userData.missions.StartExpedition(sameExpedition);
					newExpedition = sameExpedition;
					SetCloseFunc(()=>WindowManager2.GetInstance().OpenWindowOverlay<ExpeditionInstanceMenu>(new ExpeditionInstanceMenuParams() { expeditionDef = newExpedition }));
                }
            }

            // Reached on every collection that passes CanCollectItems, with or without a resend.
            CloseSelf();
        }
    }

    private void OpenInventory()
    {
        // The inventory opens in clearing mode, and its close callback is RefreshItems, so this
        // window's grids are redrawn afterwards.
        WindowManager2.GetInstance().OpenWindowOverlay<InventoryStandaloneMenu>(new InventoryStandaloneMenuParams() { itemMode = ItemDefMenu.Mode.CLEARING, closeFunc = RefreshItems });
    }

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
		param = parameters as ExpeditionResultMenuParams;
        lootSackItemList = param.expedition.result.lootSackItemList;
        bonusItemList = param.expedition.result.bonusItemList;
        returnedItemList = param.expedition.result.sentItemsReturned;
		
        // When no items came back, the first sent item is offered for a resend only if it stacks
        // and the player still owns one. A single clone with amount 1 fills the slot.
        if (returnedItemList.Count == 0)
        {
            if (param.expedition.result.sentItems.Count > 0)
            {
                ItemDef sentItem = param.expedition.result.sentItems[0];
                if (sentItem.GetInfo().stack > 1)
                {
                    ItemDef existingItemDef = ClientManager.client.userData.inventory.FindItemByItemId(sentItem.itemId);
                    if (existingItemDef != null)
                    {
                        ItemDef loadoutItem = existingItemDef.Clone();
                        loadoutItem.amount = 1;
                        newSendItemList.Add(loadoutItem);
                    }
                }
            }

            // An empty list gets one null, so the grid shows an empty slot to attach an item to.
            if (newSendItemList.Count == 0)
            {
                newSendItemList.Add(null);
            }
        }
		
        RefreshItems();
        RefreshTroops();
		okButton.gameObject.SetActive(true);
        titleLabel.gameObject.SetActive(true);
        titleLabel.text = "MINI QUEST";
        titleLabel.Commit();
		// One bonus popup opens per bonus item, and each sell callback captures its own item.
		foreach(ItemDef item in bonusItemList)
		{
			ItemDef bonusItem = item;
			WindowManager2.GetInstance().OpenWindowOverlay<ExpeditionBonusItemMenu>(new ExpeditionBonusItemMenuParams() { itemDef = item, onSell = () => OnSellBonusItem(bonusItem) });
		}

		// With no bonus items, the bonus panel is hidden and the loot panel is moved to x = 0.
		if(bonusItemList.Count == 0)
		{
			bonusInfo.SetActive(false);

			var lootPos = lootInfo.transform.localPosition;
			lootPos.x = 0f;
			lootInfo.transform.localPosition = lootPos;
		}
		
		ClientManager.client.userData.inventory.CreateTemporaryItems();
		// Only bonus items count as rewards here, paired with the expedition's own sent items
		// rather than the result's.
		ProcessRewardItems(bonusItemList, param.expedition.sentItems);
		
        OnOpenComplete();
        yield break;
    }

	private void OnSellBonusItem(ItemDef item)
	{
		if (item.amount <= 1) bonusItemList.Remove(item);

		RefreshItems();
	}

	public override void OnOpenComplete ()
	{
		base.OnOpenComplete ();

		// The gate device notice gets a single newly built def marked upgraded. Its level is
		// copied from the gate device in defence region "b", and the upgrade count is passed
		// separately.
		if(param.expedition.result.deviceUpgradeCount > 0)
		{
			var placeables = new List<PlaceableDef>();
			placeables.Add(
				new PlaceableDef()
				{
					type = PlaceableInfo.Type.GateDevice,
					isUpgraded = true,
					level = ClientManager.client.userData.defences.GetDefenceByRegion("b").data.placeables.Find(obj => obj.type == PlaceableInfo.Type.GateDevice).level
				}
			);
			WindowManager2.GetInstance().OpenWindowOverlay<DefenceUpgradedMenu>(new DefenceUpgradedMenuParams(){placeables = placeables, count = param.expedition.result.deviceUpgradeCount});
		}
	}

	private void RefreshItems()
	{
		itemsGrid.Init(lootSackItemList, ItemDefMenu.Mode.NEW, UpdateItem);
		bonusItemsGrid.Init(bonusItemList, ItemDefMenu.Mode.NEW, UpdateItem2);
		
        // The returned grid shows, in this order of preference, the items that came back, the
        // resend slots in ATTACH mode, or an empty list.
        if (returnedItemList.Count > 0)
        {
            returnedItemsGrid.Init(returnedItemList, ItemDefMenu.Mode.NEW, UpdateItem3);
        }
        else if(newSendItemList.Count > 0)
        {
            returnedItemsGrid.Init(newSendItemList, ItemDefMenu.Mode.ATTACH, UpdateItem3);
        }
        else
        {
            returnedItemsGrid.Init(new List<ItemDef>());
        }

        // The collect-and-resend button is switched on at every refresh.
        collectResendButton.gameObject.SetActive(true);
		
    }

    private void RefreshTroops()
    {
        List<UnitIndDef> upgradedTroopList = new List<UnitIndDef>();
        List<UnitIndDef> returningTroopList = new List<UnitIndDef>();
        UnitIndDef upgradedTroop = null;
        // Returned troops are compared by index with the troops sent, so the two lists are read as
        // the same troops in the same order. Example: sent levels [3, 5] returned as [3, 6] mark
        // the second clone upgraded.
        for(int i=0; i < param.expedition.result.indTroopsReturned.Count; i++)
        {
            var clone = param.expedition.result.indTroopsReturned[i].Clone();
            clone.isUpgraded = false;
            if (clone.level != param.expedition.result.indTroops[i].level)
            {
                upgradedTroop = clone;
                clone.isUpgraded = true;
                upgradedTroopList.Add(clone);
            }
            returningTroopList.Add(clone);
        }
        troopsGrid.Init(returningTroopList, UnitIndIcon.Mode.VIEW);

        // Only the last upgraded troop found gets the mission event and the level-up popup.
        if (upgradedTroop != null)
        {
            ClientManager.client.userData.missions.ProgressOnRequirementEvent(Requirement.Type.ExpeditionTroopUpgraded, upgradedTroop.type.ToString(), 0, 1);
            WindowManager2.GetInstance().OpenWindowOverlay<ExpeditionBonusItemMenu>(new ExpeditionBonusItemMenuParams() { troop = upgradedTroop });
        }
    }

    private void OpenAddInventory()
    {
		// The picker receives the current slots and sends the player's choices back through
		// UpdateItem3.
		WindowManager2.GetInstance().OpenWindowOverlay<ItemListMenu>(new ItemListMenuParams() { filterType = ItemListMenu.FilterType.EXPEDITION_SEND, itemMode = ItemDefMenu.Mode.CARRY, isAutoClose = true, onDo = UpdateItem3, isShowMarket = true, existingItems = newSendItemList });
        
    }

    private void UpdateItem(ItemDefMenu.Action action, ItemDef itemDef)
    {
        // Only SELL_ALL removes the loot entry; any other action just redraws.
        if (action == ItemDefMenu.Action.SELL_ALL)
        {
            lootSackItemList.Remove(itemDef);
        }

        RefreshItems();
    }

	private void UpdateItem2(ItemDefMenu.Action action, ItemDef itemDef)
	{
		if (action == ItemDefMenu.Action.SELL_ALL)
		{
			bonusItemList.Remove(itemDef);
		}
		
		RefreshItems();
	}

    private void UpdateItem3(ItemDefMenu.Action action, ItemDef itemDef)
    {
        if (action == ItemDefMenu.Action.ATTACH)
        {
                OpenAddInventory();
        }
        else if(action == ItemDefMenu.Action.DETACH)
        {
            // Detaching removes the matched slot and appends a null, so the slot count stays the
            // same. Temporary items are then rebuilt.
            for (int i = 0; i < newSendItemList.Count; i++)
            {
                if (newSendItemList[i] == itemDef)
                {
                    newSendItemList.RemoveAt(i);
                    newSendItemList.Add(null);
                    break;
                }
            }
			ClientManager.client.userData.inventory.CreateTemporaryItems();
        }
        else if (action == ItemDefMenu.Action.CARRY)
        {
            // Carrying fills the first empty slot with a one-unit clone. If no slot is null the
            // choice is not stored, but CloseWindow still runs.
            for(int i=0; i < newSendItemList.Count; i++)
            {
                if(newSendItemList[i] == null)
                {
                    ItemDef attachedItem = itemDef.Clone();
                    attachedItem.amount = 1;
                    newSendItemList[i] = attachedItem;
					ClientManager.client.userData.inventory.RemoveTemporaryItem(itemDef);
                    break;
                }
            }

            WindowManager2.GetInstance().CloseWindow();
        }
        else if(action == ItemDefMenu.Action.SELL_ALL)
        {
            returnedItemList.Remove(itemDef);
            // Selling the returned item also resets the resend slots to one empty slot.
            newSendItemList = new List<ItemDef>() { null };
        }

        RefreshItems();
    }
    
}
