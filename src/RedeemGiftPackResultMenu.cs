/*
 * Shows the outcome of opening a gift pack. On open it shows a waiting label, waits one second and
 * sends a redeem request; the reply fills the grid and reveals the title and OK button. itemList
 * is the shared state: the reply replaces it, a sell-all in the grid trims it, and OK either hands
 * it to the caller's onAddItemsFunc or collects it into the inventory after a space check. When
 * space is short, an alert offers the inventory in clearing mode, and closing that re-inits the
 * grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client;
using Client.Data;

public class RedeemGiftPackResultMenu : Window2
{
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh openLabel;
	
	public InputElement okButton;
	
	public IconSlotsGrid itemsGrid;
	public tk2dTextMesh bottomLabel;
	
	public enum CollectionMode
	{
	    IMMEDIATE,
		DEFERRED,
		NONE
	}
	
	private RedeemGiftPackResultMenuParams param;
	/// <summary>
	/// Each successful reply replaces this list rather than appending to it.
	/// </summary>
	List<ItemDef> itemList = new List<ItemDef>();
	
	protected override void Enable()
	{
		okButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		okButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	/// <summary>
	/// Only a click on okButton acts; background clicks reach this handler but match no branch.
	/// </summary>
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.CLICK)
		{
			if(element == okButton)
			{
				// onDoFunc is told of USE before the items are handled, whichever path follows.
				if(param.onDoFunc != null) param.onDoFunc(ItemDefMenu.Action.USE, param.giftPack);
				
				// With onAddItemsFunc set, the caller takes the items and the window closes at
				// once; without it, the window collects the items itself and may stay open.
				if(param.onAddItemsFunc != null)
				{
					param.onAddItemsFunc(itemList);
					CloseSelf();
				} else
				{
					CollectItemsandClose();
				}
			}
		}
	}
	
	void CollectItemsandClose()
	{
		bool roomForItems = false;
		
		Debug.Log("---param.giftPack.isOwned:" + param.giftPack.isOwned);
		
		// An owned pack holds an inventory slot, so the space check runs on the temporary item set
		// with the pack taken out, letting its slot count toward the new items.
		if(param.giftPack.isOwned == true)
		{
			ClientManager.client.userData.inventory.CreateTemporaryItems();
			ItemDef tempGiftPack = ClientManager.client.userData.inventory.FindItemByInventoryId(param.giftPack.inventoryId, true);
			
			Debug.Log("---tempGiftPack:" + tempGiftPack);
			
			ClientManager.client.userData.inventory.RemoveTemporaryItem(tempGiftPack);
			roomForItems = ClientManager.client.userData.inventory.CheckRoomForTemporaryItems(itemList);
		} else
		{
			roomForItems = ClientManager.client.userData.inventory.CheckRoomForItems(itemList);
		}
		
		if(roomForItems == true)
		{
			if(ClientManager.client.userData.inventory.CanCollectItems(itemList) == true)
			{
				Debug.Log("1 - crate:" + ClientManager.client.userData.inventory.FindItemByItemId(121));
				
				// The pack leaves the real inventory only after both checks pass, so a failed
				// check leaves it in place.
				if(param.giftPack.isOwned == true)
				{
					ClientManager.client.userData.inventory.RemoveItem(param.giftPack);
				}
				
				Debug.Log("2 - crate:" + ClientManager.client.userData.inventory.FindItemByItemId(121));
				
				itemList.ForEach(obj => 
				{
					// Items are collected one at a time, each with a reason string naming the
					// pack.
					ItemDef.CollectItem(obj, "Opening " + param.giftPack.GetInfo().name);
				});
				
				CloseSelf();
			}
		} else
		{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams{
				title = "HOLD UP",
				message = "You don't have enough space in your inventory. Either sell existing items or the ones you've just got",
				but1Text = "INVENTORY",
				but1Colour = Color.white,
				but1Func = OpenInventory,
				but2Text = "BACK",
				but2Colour = Color.white
			});
		}
	}
	
	void OpenInventory()
	{
		// The pack itself is kept out of the clearing view, and closing that view re-inits the
		// grid from itemList.
		WindowManager2.GetInstance().OpenWindowOverlay<InventoryStandaloneMenu>(new InventoryStandaloneMenuParams
		{
			itemMode = ItemDefMenu.Mode.CLEARING,
			closeFunc = RefreshItems,
			ignoreItems = new List<ItemDef>{param.giftPack}
		});
	}
	
	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		param = parameters as RedeemGiftPackResultMenuParams;
		
		// The title and OK stay hidden until the redeem reply arrives, so OK cannot act on an
		// empty itemList.
		titleLabel.gameObject.SetActive(false);
		okButton.gameObject.SetActive(false);
		
		if(param.giftPack.IsLootSack() == true)
		{
			openLabel.text = "TROOPS RETURNING...";
		} else
		{
			openLabel.text = "OPENING...";
		}
		
		openLabel.Commit();
		
		bottomLabel.text = string.Empty;
		bottomLabel.Commit();
		
		// The redeem runs in its own coroutine so ProcessOpen can report open completion without
		// waiting for the server.
		StartCoroutine(RedeemItem());
		
		OnOpenComplete();
		
		yield break;
	}
	
	IEnumerator RedeemItem()
	{
		// The one-second wait keeps the opening label on screen before the request goes out.
		yield return new WaitForSeconds(1);
		
		List<FreezerRequest> requestList = new List<FreezerRequest>();
		
		ClientManager.client.Send(new RedeemGiftPackRequest(param.giftPack.itemId, (int)param.giftPack.damage, null), HandleRedeemComplete);
	}
	
	void HandleRedeemComplete(RedeemGiftPackRequest req, AuthWWW.Result res)
	{
		if(res.error == null)
		{
			itemList = new List<ItemDef>();
			// The returned items come from the reply's "i" field.
			res.json.Get("i", ref itemList);
			RefreshItems();
			
			openLabel.gameObject.SetActive(false);
			
			okButton.gameObject.SetActive(true);
			titleLabel.gameObject.SetActive(true);
			
			if(param.giftPack.IsLootSack() == true)
			{
				titleLabel.text = "Your troops returned with";
			} else
			{
				titleLabel.text = param.giftPack.GetInfo().name;
			}
			titleLabel.Commit();
			
			bottomLabel.text = param.message;
			bottomLabel.Commit();
			
			// After the grid is built, icons of consumable defence items are opened; other icons
			// are left as they are.
			foreach(InventoryItemIcon icon in itemsGrid.GetItemIcons())
			{
				if(icon.itemDef.IsConsumableDefence() == true)
				{
					icon.Open();
				}
			}
		} else
		{
			// The alert shows the server's error text, and dismissing it closes this window as
			// well.
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
			{
				title = "OOPS",
				message = "Sorry, could not open! Please try later.\n" + res.error,
				but1Text = "OK",
				closeFunc = () =>
				{
					CloseSelf();
				}
			});
		}
	}
	
	void RefreshItems()
	{
		itemsGrid.Init(itemList, ItemDefMenu.Mode.NEW, UpdateItem);
	}
	
	void UpdateItem(ItemDefMenu.Action action, ItemDef itemDef)
	{
		// Only SELL_ALL drops the item from itemList, but every action re-inits the grid, so the
		// grid keeps matching itemList.
		if(action == ItemDefMenu.Action.SELL_ALL)
		{
			itemList.Remove(itemDef);
		}
		
		RefreshItems();
	}

}
