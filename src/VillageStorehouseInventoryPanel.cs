/*
 * Shows the storehouse's inventory tab as a grid of item icons, five per row, with a total-storage
 * label. hasDrawn records whether the grid was built since the panel was last enabled. The first
 * RefreshDisplay after enabling draws the Weapon tab, and later calls only refresh the existing
 * icons. Tab selections and inventory updates rebuild the grid for the remembered category, and
 * the Item tab also includes Usable items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Client;

using Client.Data;

using Unit = UnitIndDef;
using UnitType = Client.Data.Codex.UnitInfo.Type;

public class VillageStorehouseInventoryPanel : VillageBuildingPanel {
	
	public VillageStorehouseInventoryTabManager tabManager;
	public GameObject itemPrefab;
	public ScrollArea scrollArea; 
	public GameObject itemContainer;
	public tk2dTextMesh storageLabel;
	
	/// <summary>
	/// Cleared in OnDisable, so re-enabling the panel makes the next RefreshDisplay rebuild from
	/// the Weapon tab.
	/// </summary>
	private bool hasDrawn = false;
	
	private List<InventoryItemIcon> displayItemList = new List<InventoryItemIcon>();
	/// <summary>
	/// Defaults to Weapon, so an inventory update before any tab selection redraws Weapon items.
	/// </summary>
	private Client.Data.Codex.ItemInfo.Type currentItemType = Client.Data.Codex.ItemInfo.Type.Weapon;
	
	PlaceableDef placeableDef;

	void OnEnable () {
		
		tabManager.onSelectTab += OnSelectTab;
		ClientManager.client.userData.inventory.onUpdated += HandleOnInventoryUpdated;

	}
	
	void OnDisable () {
		
		tabManager.onSelectTab -= OnSelectTab;
		ClientManager.client.userData.inventory.onUpdated -= HandleOnInventoryUpdated;
		hasDrawn = false;
	}
	
	void OnSelectTab(Client.Data.Codex.ItemInfo.Type type) {
		Redraw(type);
	}
	
	void HandleOnInventoryUpdated() {
		Redraw(currentItemType);
	}
	
	/// <summary>
	/// Until a draw has happened, selects the Weapon tab and draws it. Afterwards, icons and label
	/// are refreshed without rebuilding.
	/// </summary>
	public override void RefreshDisplay() {
		
		if(hasDrawn == false)
		{
			tabManager.SelectTabByType(Client.Data.Codex.ItemInfo.Type.Weapon);
			OnSelectTab(Client.Data.Codex.ItemInfo.Type.Weapon);
		}
		else
		{
			RefreshItems();
		}
	}
	
	public void Redraw(Client.Data.Codex.ItemInfo.Type itemType) {
		
		// Set first, so any later RefreshDisplay takes the in-place refresh path.
		hasDrawn = true;
		currentItemType = itemType;
		storageLabel.text = "TOTAL STORAGE: " + ClientManager.client.userData.inventory.GetTotalItems() + "/" + ClientManager.client.userData.inventory.GetCapacity() + " ITEMS";
		List<ItemDef> itemList = ClientManager.client.userData.inventory.FindItemsByCategory(itemType);
		
		if(itemType == Client.Data.Codex.ItemInfo.Type.Item) {
			itemList.AddRange(ClientManager.client.userData.inventory.FindItemsByCategory(Client.Data.Codex.ItemInfo.Type.Usable));
		}
		
		const float gapY = 17;
		const float gapX = 17;
		const float startX = 8;
		float curY = -8;
		float curX = startX;
		
		displayItemList.ForEach(obj => Destroy(obj.gameObject));
		displayItemList.Clear();
		
		int rowCount = 0;
		
		// parentWindow is not declared in this class, so it comes from the base panel.
		itemContainer.layer = parentWindow.GetScrollingLayer();
		
		itemList.ForEach(item => {
			
			GameObject itemObj = Instantiate(itemPrefab) as GameObject;
			itemObj.transform.parent = itemContainer.transform;
			itemObj.transform.localPosition = new Vector3(curX, curY, 0);
			itemObj.transform.localScale = Vector3.one;
			
			InventoryItemIcon icon = itemObj.GetComponent<InventoryItemIcon>();
			// Icons get only the item; no mode or click callback is passed.
			icon.Init(item);
			
			Transform[] trans = itemObj.GetComponentsInChildren<Transform>(true);
			for(int i = 0; i < trans.Length; i++) {
				trans[i].gameObject.layer = itemContainer.layer;
			}
			
			rowCount++;
			curX += gapX;
			// Five per row: 7 items give rows at y = -8 and -25, and the line below makes curY
			// -42.
			if(rowCount == 5) {
				rowCount = 0;
				curX = startX;
				curY -= gapY;
			}
			
			displayItemList.Add(icon);
		});
		
		if(rowCount != 0) curY -= gapY;
		
		scrollArea.contentExtents.width = scrollArea.boundExtents.width;
		scrollArea.contentExtents.height = -curY * scrollArea.transform.lossyScale.y;
		
		if(scrollArea.contentExtents.height < scrollArea.boundExtents.height) {
			scrollArea.contentExtents.height = scrollArea.boundExtents.height;
		}
		
		scrollArea.contentExtents.y = -scrollArea.contentExtents.height;
		
	}
	
	/// <summary>
	/// Refreshes the label text and each icon without re-querying the inventory, so the set of
	/// icons stays as last drawn.
	/// </summary>
	private void RefreshItems() {
		storageLabel.text = "TOTAL STORAGE: " + ClientManager.client.userData.inventory.GetTotalItems() + "/" + ClientManager.client.userData.inventory.GetCapacity() + " ITEMS";
		displayItemList.ForEach(obj => obj.Refresh());
	}
}
