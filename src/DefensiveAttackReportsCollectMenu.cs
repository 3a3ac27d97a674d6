/*
 * Lets the player take the items and resources won from one defensive attack report. ProcessOpen
 * copies the report's items into a local list and appends the gold and crystal rewards as extra
 * ItemDef entries, and that list feeds the slot strip. Selling from the strip removes entries from
 * the local list. CollectItems adds to the inventory only report items still in that list, then
 * marks the report collected, caches it and tells the server. If a remaining item cannot fit, an
 * alert offers to open the inventory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class DefensiveAttackReportsCollectMenuParams : Window2Params
{
	public AttackReport attackReport;
}

public class DefensiveAttackReportsCollectMenu : Window2
{
	public tk2dTextMesh titleLabel;
	public InputElement closeButton;
	public ItemSlotsHorizontal itemSlots;
	public InputElement collectButton;
	
	private DefensiveAttackReportsCollectMenuParams param;
	
	/// <summary>
	/// Working copy shown in the strip. It shrinks as the player sells entries, and membership in
	/// it decides what is collected.
	/// </summary>
	private List<ItemDef> items = new List<ItemDef>();
	
	public DefensiveAttackReportsCollectMenu()
	{
	
	}

    protected override void Enable()
	{		
		closeButton.inputAction += HandleinputAction;
		collectButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		collectButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.DOWN)
		{	
			if (element == closeButton)
			{				
				CloseSelf();
			}
			else if(element == collectButton)
			{
				CollectItems();
			}
		}
	}
	
	private void CollectItems()
	{
		bool canFit = true;
		// Each kept item is checked on its own with CanAddItem. The first one that fails stops the
		// scan, and then nothing is added.
		foreach(ItemDef itemDef in param.attackReport.defenderResult.items)
		{
			if(items.Contains(itemDef) && ClientManager.client.userData.inventory.CanAddItem(itemDef) == false)
			{
				canFit = false;
				break;
			}
		}
		
		if(canFit == true)
		{
			// This loop runs over the report's list, not the local one, so the gold and crystal
			// entries appended in ProcessOpen are not passed to AddItem here.
			param.attackReport.defenderResult.items.ForEach(delegate (ItemDef obj)
			{
				if(items.Contains(obj))
				{
					ClientManager.client.userData.inventory.AddItem(obj);
				}
			});

			// The flag is set before the report is cached, so the saved copy records the
			// collection. The server request carries only this report's id.
			param.attackReport.hasCollectedLoot = true;
			CacheManager.SaveDefensiveAttackReport(param.attackReport);
			
			List<string> updateList = new List<string>();
			updateList.Add(param.attackReport.id);
			ClientManager.client.Send(new UpdateDefensiveAttackReportsRequest(updateList));
			
			CloseSelf();
		} 
		else 
		{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams {
				title = "HOLD UP",
				message = "You don't have enough space in your inventory. Either sell existing items or the ones you've just won",
				but1Text = "INVENTORY",
				but1Colour = UnityEngine.Color.white,
				but1Func = OpenInventory,
				but2Text = "BACK",
				but2Colour = UnityEngine.Color.white,
			});
		}
	}
	
	private void OpenInventory()
	{
		// When the inventory overlay closes, RefreshItems redraws the strip from the local list.
		WindowManager2.GetInstance().OpenWindowOverlay<InventoryStandaloneMenu>(new InventoryStandaloneMenuParams() {
			closeFunc = RefreshItems
		});
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as DefensiveAttackReportsCollectMenuParams;
		
		items = new List<ItemDef>();
		items.AddRange(param.attackReport.defenderResult.items);

		if(param.attackReport.defenderResult.resources.gold.GetAmount() > 0)
		{
			items.Add(new ItemDef(){itemId = 100,amount = param.attackReport.defenderResult.resources.gold.GetAmount()});
		}

		if(param.attackReport.defenderResult.resources.crystal.GetAmount() > 0)
		{
			items.Add(new ItemDef(){itemId = 101,amount = param.attackReport.defenderResult.resources.crystal.GetAmount()});
		}

		if(items.Count > 0)
		{
			RefreshItems();
		}
		else 
		{
			itemSlots.gameObject.SetActive(false);
		}

        
        OnOpenComplete();

        yield break;
	}
	
	private void RefreshItems()
	{
		itemSlots.Init(items, ItemDefMenu.Mode.NEW, UpdateItem, false);
	}
	
	private void UpdateItem(ItemDefMenu.Action action, ItemDef itemDef)
	{
		if(action == ItemDefMenu.Action.SELL_ALL) 
		{
			items.Remove(itemDef);
		}
		
		RefreshItems();
	}
}
