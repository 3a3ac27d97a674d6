/*
 * Shows the headquarters inventory as a five-column grid of item icons for the selected item type,
 * under a total storage line. The first RefreshDisplay after enabling selects the Weapon tab and
 * draws the grid; later calls only refresh the icons and the storage text. Tab changes and
 * inventory updates rebuild the grid for the current type. The Weapon tab also lists Usable items
 * after the weapons.
 */
using UnityEngine;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class VillageHeadquartersInventoryPanel : VillageBuildingPanel {
	
	public VillageHeadquartersInventoryTabManager 	tabManager;
	public GameObject							itemPrefab;
	public ScrollArea							scrollArea;
	public GameObject							itemContainer;
	public tk2dTextMesh							storageLabel;
	
	private bool								hasDrawn = false;
	private PlaceableDef placeableDef;
	private List<InventoryItemIcon> displayItemList = new List<InventoryItemIcon>();
	private ItemInfo.Type						currentItemType = ItemInfo.Type.Weapon;
	
	void OnEnable () {
		tabManager.onSelectTab += OnSelectTab;
		ClientManager.client.userData.inventory.onUpdated += HandleOnInventoryUpdated;
	}
	
	void OnDisable () {
		tabManager.onSelectTab -= OnSelectTab;
		ClientManager.client.userData.inventory.onUpdated -= HandleOnInventoryUpdated;
		hasDrawn = false;
	}
	
	void OnSelectTab (ItemInfo.Type type) {
		Redraw(type);
	}

	void HandleOnInventoryUpdated () {
		Redraw(currentItemType);
	}

	public override void RefreshDisplay () {
		if (!hasDrawn) {
			tabManager.SelectTabByType(ItemInfo.Type.Weapon);
			OnSelectTab(ItemInfo.Type.Weapon);
		}
		else {
			RefreshItems();
		}
	}

	public void Redraw (ItemInfo.Type itemType) {
		hasDrawn = true;
		currentItemType = itemType;
		// Shows items held over capacity, such as "TOTAL STORAGE: 12/30 ITEMS".
		storageLabel.text = "TOTAL STORAGE: " + ClientManager.client.userData.inventory.GetTotalItems() + "/" + ClientManager.client.userData.inventory.GetCapacity() + " ITEMS";

		List<ItemDef> itemList = ClientManager.client.userData.inventory.FindItemsByCategory(itemType);

		if (itemType == ItemInfo.Type.Weapon) {
			itemList.AddRange(ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Usable));
		}

		float gapY = 17f;
		float gapX = 17f;
		float startX = 8f;
		// The grid starts at (8, -8), and cells are 17 units apart in both directions.
		float curY = -8f;
		float curX = startX;
		int itemIndex = 0;
		int rowCount = 0;
		displayItemList.ForEach(obj => Destroy(obj.gameObject));
		displayItemList.Clear();
		int rowCount2 = 0;
		itemContainer.layer = parentWindow.GetScrollingLayer();
		itemList.ForEach(item => {
			GameObject clone = Instantiate(itemPrefab) as GameObject;
			clone.transform.parent = itemContainer.transform;
			clone.transform.localPosition = new Vector3(curX, curY, 0f);
			clone.transform.localScale = Vector3.one;
			InventoryItemIcon itemIcon = clone.GetComponent<InventoryItemIcon>();
			itemIcon.Init(item);
			
			Transform[] transforms = clone.GetComponentsInChildren<Transform>(true);
			foreach (Transform trns in transforms) {
				trns.gameObject.layer = itemContainer.layer;
			}
			
			// After every fifth icon, x returns to 8 and y drops by 17. For example, the sixth and
			// seventh icons sit at x 8 and 25 on y -25.
			rowCount2++;
			curX += gapX;
			if (rowCount2 == 5) {
				rowCount2 = 0;
				curX = startX;
				curY -= gapY;
			}
			displayItemList.Add(itemIcon);
		});
		// A partly filled last row adds one more gap so the content covers it. Seven items end at
		// curY -42, while exactly five end at -25.
		if (rowCount2 != 0) {
			curY -= gapY;
		}
		scrollArea.contentExtents.width = scrollArea.boundExtents.width;
		scrollArea.contentExtents.height = -curY * scrollArea.transform.lossyScale.y;
		if (scrollArea.contentExtents.height < scrollArea.boundExtents.height) {
			scrollArea.contentExtents.height = scrollArea.boundExtents.height;
		}
		scrollArea.contentExtents.y = -scrollArea.contentExtents.height;
	}
	
	/// <summary>
	/// Updates the counts and redraws the existing icons without recreating them.
	/// </summary>
	void RefreshItems () {
		storageLabel.text = "TOTAL STORAGE: " + ClientManager.client.userData.inventory.GetTotalItems() + "/" + ClientManager.client.userData.inventory.GetCapacity() + " ITEMS";
		displayItemList.ForEach(obj => obj.Refresh());
	}
}
