/*
 * Shows a caller-configured inventory picker: a grid of item icons, four per row, in a scroll
 * area, with a label of total items against capacity. Init supplies the owning menu, the icon
 * mode, the action callback and the items to leave out. Tab selections and inventory updates both
 * rebuild the grid through Redraw for the remembered category, while RefreshDisplay either
 * triggers the first draw or just refreshes the existing icons and the label. The Item tab also
 * lists the Usable category.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Client;
using Client.Data;

using Unit = UnitIndDef;
using UnitType = Client.Data.Codex.UnitInfo.Type;

public class InventoryStandalonePanel : MonoBehaviour {
	
	public VillageStorehouseInventoryTabManager tabManager;
	public GameObject itemPrefab;
	public ScrollArea scrollArea; 
	public GameObject itemContainer;
	public tk2dTextMesh storageLabel;
	
	private List<InventoryItemIcon> displayItemList = new List<InventoryItemIcon>();
	/// <summary>
	/// Init replaces this list with the caller's list. Redraw removes its entries from each
	/// listing, so it must not be null once Init has run.
	/// </summary>
	private List<Client.Data.ItemDef> ignoreItems = new List<Client.Data.ItemDef>();
	
	private Client.Data.Codex.ItemInfo.Type currentItemType; 
	private InventoryStandaloneMenu parentWindow;
	private ItemDefMenu.Mode itemMode;
	private Action<ItemDefMenu.Action, ItemDef> onDo;
	
	void OnEnable () {
		
		tabManager.onSelectTab += OnSelectTab;
		ClientManager.client.userData.inventory.onUpdated += HandleOnInventoryUpdated;
		
	}
	
	void OnDisable () {
		
		tabManager.onSelectTab -= OnSelectTab;
		ClientManager.client.userData.inventory.onUpdated -= HandleOnInventoryUpdated;
		
	}
	
	void OnSelectTab(Client.Data.Codex.ItemInfo.Type type) {
		Redraw(type);
	}
	
	void HandleOnInventoryUpdated() {
		Redraw(currentItemType);
	}
	
	public void RefreshDisplay() {
		if(displayItemList.Count == 0) {
			tabManager.SelectTabByType(Client.Data.Codex.ItemInfo.Type.Item);
		} else {
			RefreshItems();
		}	
	}
	
	
	/// <summary>
	/// The ignore list is stored by reference, so later changes the caller makes to it affect the
	/// next Redraw.
	/// </summary>
	public void Init(InventoryStandaloneMenu parentWindow, ItemDefMenu.Mode itemMode, Action<ItemDefMenu.Action, ItemDef> onDo, List<ItemDef> ignoreItems) {
		this.parentWindow = parentWindow;
		this.itemMode = itemMode;
		this.onDo = onDo;
		this.ignoreItems = ignoreItems;
				
		RefreshDisplay();
	}
	
	
	public void Redraw(Client.Data.Codex.ItemInfo.Type itemType) {
		
		currentItemType = itemType;
		List<ItemDef> itemList = ClientManager.client.userData.inventory.FindItemsByCategory(itemType);
		
		// Usable items are appended after the Item ones, so the Item tab shows both categories.
		if(itemType == Client.Data.Codex.ItemInfo.Type.Item) {
			itemList.AddRange(ClientManager.client.userData.inventory.FindItemsByCategory(Client.Data.Codex.ItemInfo.Type.Usable));
		}
		
		// List.Remove drops only the first equal entry for each ignored item, and an ignored item
		// that is not listed is skipped silently.
		ignoreItems.ForEach(obj => {
			itemList.Remove(obj);
		});
		
		const float gapY = 17;
		const float gapX = 17;
		const float startX = 8;
		float curY = -8;
		float curX = startX;
		
		displayItemList.ForEach(obj => Destroy(obj.gameObject));
		displayItemList.Clear();
		
		int rowCount = 0;
		
		itemContainer.layer = parentWindow.GetScrollingLayer();
		
		itemList.ForEach(item => {
			
			GameObject itemObj = Instantiate(itemPrefab) as GameObject;
			itemObj.transform.parent = itemContainer.transform;
			itemObj.transform.localPosition = new Vector3(curX, curY, 0);
			itemObj.transform.localScale = Vector3.one;
			
			InventoryItemIcon icon = itemObj.GetComponent<InventoryItemIcon>();
			// Every icon receives the mode and callback from Init unchanged; the panel itself does
			// not handle clicks.
			icon.Init(InventoryItemIcon.Mode.DEFAULT, item, itemMode, onDo);
			
			Transform[] trans = itemObj.GetComponentsInChildren<Transform>(true);
			for(int i = 0; i < trans.Length; i++) {
				trans[i].gameObject.layer = itemContainer.layer;
			}
			
			rowCount++;
			curX += gapX;
			// Four icons per row. Example with 6 items: rows at y = -8 and -25, rowCount ends at
			// 2, and the line below makes curY -42.
			if(rowCount == 4) {
				rowCount = 0;
				curX = startX;
				curY -= gapY;
			}
			
			displayItemList.Add(icon);
		});
		
		// Counts the partly filled last row so its icons stay inside the scrollable height.
		if(rowCount != 0) curY -= gapY;
		
		scrollArea.contentExtents.width = scrollArea.boundExtents.width;
		scrollArea.contentExtents.height = -curY * scrollArea.transform.lossyScale.y;
		
		if(scrollArea.contentExtents.height < scrollArea.boundExtents.height) {
			scrollArea.contentExtents.height = scrollArea.boundExtents.height;
		}
		
		scrollArea.contentExtents.y = -scrollArea.contentExtents.height;
		
		// The label is rebuilt on every redraw and refresh, so it follows the inventory's current
		// total and capacity.
		storageLabel.text = "INVENTORY: " + ClientManager.client.userData.inventory.GetTotalItems() + "/" + ClientManager.client.userData.inventory.GetCapacity() + " ITEMS";
		storageLabel.Commit();
		
	}
	
	/// <summary>
	/// Updates the label and the existing icons without rebuilding the grid or the item list.
	/// </summary>
	private void RefreshItems() {
		storageLabel.text = "INVENTORY: " + ClientManager.client.userData.inventory.GetTotalItems() + "/" + ClientManager.client.userData.inventory.GetCapacity() + " ITEMS";
		storageLabel.Commit();
		displayItemList.ForEach(obj => obj.Refresh());
	}
}
