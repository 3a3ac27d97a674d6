/*
 * Victory screen after an attack: it lists the won items, plus the attacker's gold and the XP
 * gained wrapped as items, and the troops that took part. Close adds everything to the inventory
 * and loads the Map scene, but only when there is room for all of it; otherwise an alert offers a
 * clearing-mode inventory whose close redraws the rewards. Selling an item from the slots drops it
 * from the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;
using Client;

public class LocationCompleteAttackMenuParams : Window2Params
{
	/// <summary>
	/// Only its gold amount is read here, so it must be set.
	/// </summary>
	public ResourceCollectionDef attackerResources;
	public int percentComplete = 0;
	public int xpGained = 0;
	public List<ItemDef> itemsWonList = new List<ItemDef>();
	public string userId;
	public string region;
	public List<UnitIndDef> troops = new List<UnitIndDef>();
}
public class LocationCompleteAttackMenu : Window2
{
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh completeLabel;
	public InputElement closeButton;
	public ItemSlotsHorizontal itemSlots;
	public UnitIndSlotsHorizontal troopSlots;

	private LocationCompleteAttackMenuParams param;
	private List<ItemDef> items;

	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	/// <summary>
	/// Only closeButton presses act, and unlike the other menus there is no hint-arrow check.
	/// </summary>
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.PRESSED)
		{
			if (element == closeButton)
			{
				ReturnToMainMenu();
			}
		}
	}
	
	private void ReturnToMainMenu()
	{
		// All or nothing: nothing is added unless the inventory has room for the whole list.
		if (ClientManager.client.userData.inventory.CheckRoomForItems(items))
		{
			items.ForEach(obj => ClientManager.client.userData.inventory.AddItem(obj));
			SceneLoader.GetInstance().LoadScene("Map");
		}
		else
		{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams() 
			{ 
				title = "HOLD UP",
				message = "You don't have enough space in your inventory. Either sell existing items or the ones you've just earned",
				but1Text = "INVENTORY",
				but1Colour = Color.white,
				but1Func = OpenInventory,
				but2Text = "BACK",
				but2Colour = Color.white
			});
		}
	}
	
	private void OpenInventory ()
	{
		WindowManager2.GetInstance().OpenWindowOverlay<InventoryStandaloneMenu>(new InventoryStandaloneMenuParams() 
		                                                         { 
			itemMode = ItemDefMenu.Mode.CLEARING,
			closeFunc = RefreshItems
		});
	}

	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		param = parameters as LocationCompleteAttackMenuParams;
		
		titleLabel.text = "VICTORY!";
		titleLabel.Commit();

		completeLabel.text = string.Empty;
		if (GameSceneSettings.locationInfo != null) completeLabel.text = GameSceneSettings.locationInfo.completeText;
		completeLabel.Commit();

		items = new List<ItemDef>();
		items.AddRange(param.itemsWonList);

		int goldAmount = param.attackerResources.gold.GetAmount();
		// Gold and XP become items with fixed ids only when positive, and they follow the won
		// items.
		if (goldAmount > 0) items.Add(new ItemDef() 
		{
			itemId = 100,
			amount = goldAmount
		});

		if (param.xpGained > 0) items.Add(new ItemDef() 
        {
			itemId = 102,
			amount = param.xpGained
		});

		RefreshItems();

		// The troop row is hidden when no troops were passed in.
		if (param.troops.Count > 0)
		{
			troopSlots.Init(param.troops, UnitIndIcon.Mode.VIEW);
		}
		else
		{
			troopSlots.gameObject.SetActive(false);
		}

		OnOpenComplete();
		yield break;
	}

	private void RefreshItems()
	{
		// An empty list hides the slot row instead of initialising it.
		if (items.Count > 0)
		{
			itemSlots.Init(items, ItemDefMenu.Mode.NEW, UpdateItem, false);
		}
		else
		{
			itemSlots.gameObject.SetActive(false);
		}
	}

	private void UpdateItem(ItemDefMenu.Action action, ItemDef itemDef)
	{
		// Only SELL_ALL removes an item; every action redraws.
		if (action == ItemDefMenu.Action.SELL_ALL)
		{
			items.Remove(itemDef);
		}
		
		RefreshItems();
	}
}
