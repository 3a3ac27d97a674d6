/*
 * Fills a scrolling list of apothecary recipe rows and keeps it up to date. The first
 * RefreshDisplay, a tab selection, or an inventory change calls Redraw, which destroys the old
 * rows and builds new ones from the apothecary's known recipes. Later RefreshDisplay calls only
 * refresh the existing rows.
 */
using UnityEngine;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class VillageApothecaryCreatePanel : VillageBuildingPanel
{
	public VillageApothecaryCreateTabManager tabManager;
	public GameObject itemPrefab;
	public ScrollArea scrollArea;
	public GameObject itemContainer;
	
	List<VillageApothecaryCreateListItem> displayItemList = new List<VillageApothecaryCreateListItem>();
	
	VillageApothecaryCreateTabItem.Type currentCategory;
	
	private bool hasDrawn = false;
	
	private PlaceableDef placeableDef;
	
	private void OnEnable()
	{
		tabManager.onSelectTab += OnSelectTab;
		ClientManager.client.userData.inventory.onUpdated += HandleOnInventoryUpdated;
	}
	
	private void OnDisable()
	{
		tabManager.onSelectTab -= OnSelectTab;
		ClientManager.client.userData.inventory.onUpdated -= HandleOnInventoryUpdated;
	}
	
	private void OnSelectTab(VillageApothecaryCreateTabItem.Type type)
	{
		Redraw(type);
	}
	
	private void HandleOnInventoryUpdated()
	{
		Redraw(currentCategory);
	}
	
	public override void RefreshDisplay()
	{
		// The first call draws the HEALTH tab. After that only the rows already built are
		// refreshed.
		if(!hasDrawn)
		{
			OnSelectTab(VillageApothecaryCreateTabItem.Type.HEALTH);
		}
		else
		{
			RefreshItems();
		}
	}
	
	public void Redraw(VillageApothecaryCreateTabItem.Type category)
	{
		hasDrawn = true;
		currentCategory = category;
		ApothecaryDef apothecaryDef = ClientManager.client.userData.village.GetApothecary();
		
		List<ItemInfo> items = new List<ItemInfo>();
		
		// Scroll recipes are skipped; every other known recipe gets a row.
		foreach(KnownItemDef known in apothecaryDef.GetRecipes())
		{
			if (!ItemDef.IsScroll(known.id))
			{
				items.Add(CodexItems.instance.GetItem(known.id));
			}
		}
		
		float gapY = 17;
		float startX = 0;
		float curY = 0;
		
		// All earlier rows are destroyed and the list is cleared before rebuilding, so rows never
		// pile up across redraws.
		displayItemList.ForEach(delegate(VillageApothecaryCreateListItem obj) {
			Destroy(obj.gameObject);
		});
		
		displayItemList.Clear();
		
		itemContainer.layer = parentWindow.GetScrollingLayer();
		
		items.ForEach(delegate(ItemInfo item)
		{     
			// Each row is parented to the container at the current y. Its whole hierarchy,
			// including inactive children, is moved to the window's scrolling layer.
			GameObject newObject = Instantiate(itemPrefab) as GameObject;               
			newObject.transform.parent = itemContainer.transform;
			newObject.transform.localPosition = new Vector3(startX, curY, 0);
			newObject.transform.localScale = Vector3.one;
			
			VillageApothecaryCreateListItem listItem = newObject.GetComponent<VillageApothecaryCreateListItem>();
			
			listItem.Init(item);
			
			// Rows are stacked 17 units apart downwards. Three recipes give y = 0, -17 and -34,
			// and curY ends at -51, which is passed to PostPopulateY.
			curY -= gapY;
			
			foreach(Transform t in newObject.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.layer = itemContainer.layer;
			}
			
			displayItemList.Add(listItem);
		});
		
		scrollArea.PostPopulateY(curY);
	}

	private void RefreshItems()
	{
		displayItemList.ForEach(delegate(VillageApothecaryCreateListItem obj) {
			obj.Refresh();
		});
	}
}
