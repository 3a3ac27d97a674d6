/*
 * Lists craftable armoury items for the selected tab as a vertical list of
 * VillageArmouryCraftListItem rows. Tab selection and inventory updates both hide any hint arrow
 * and rebuild the list through Redraw. Redraw takes its items from GetItemList and may point a new
 * hint arrow at one row's craft button. RefreshDisplay builds the WEAPON tab on first display and
 * afterwards only refreshes the rows. hasDrawn is never cleared in this class.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Client;
using Client.Data.Codex;

public class VillageArmouryCraftPanel : VillageBuildingPanel
{
    public VillageArmouryCraftTabManager tabManager;
  	public GameObject itemPrefab;
    public ScrollArea scrollArea;
    public GameObject itemContainer;

    /// <summary>
    /// Remembered so inventory updates redraw the same tab; holds ARMOUR_HELMET until the first
    /// Redraw.
    /// </summary>
    private VillageArmouryCraftTabItem.Type currentCategory = VillageArmouryCraftTabItem.Type.ARMOUR_HELMET;
    private List<VillageArmouryCraftListItem> displayItemList = new List<VillageArmouryCraftListItem>();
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

    private void OnSelectTab(VillageArmouryCraftTabItem.Type type)
	{
		GlobalAssetManager.GetInstance().HideHintArrow();
		
        Redraw(type);
    }

    private void HandleOnInventoryUpdated()
	{
		GlobalAssetManager.GetInstance().HideHintArrow();
		
        Redraw(currentCategory);
    }

    public override void RefreshDisplay() 
	{
		if(!hasDrawn)
		{
			tabManager.SelectTabByType(VillageArmouryCraftTabItem.Type.WEAPON);
			OnSelectTab(VillageArmouryCraftTabItem.Type.WEAPON);
		}
		else
		{
    	    RefreshItems();
		}
    }

    public void Redraw(VillageArmouryCraftTabItem.Type category)
    {
		hasDrawn = true;
		currentCategory = category;
		
		// Fetched once here for the per-row level check below.
		Client.Data.ArmouryDef armoury = ClientManager.client.userData.village.GetArmoury();
		
        List<ItemInfo> itemList = GetItemList(category);

        float gapY = 17.0f;
        float startX = 0.0f;
        float curY = 0.0f;

        // Old rows are destroyed and forgotten before rebuilding, so redraws do not stack rows.
        displayItemList.ForEach(obj => GameObject.Destroy(obj.gameObject));
        displayItemList.Clear();

        itemContainer.layer = parentWindow.GetScrollingLayer();

        itemList.ForEach(item => 
		{
            GameObject go = Instantiate(itemPrefab) as GameObject;
            go.transform.parent = itemContainer.transform;
            go.transform.localPosition = new Vector3(startX, curY, 0.0f);
            go.transform.localScale = Vector3.one;

            VillageArmouryCraftListItem listItem = go.GetComponent<VillageArmouryCraftListItem>();
            listItem.Init(item);

            // Rows step down by 17 units, so after n rows curY is -17n and the scroll height
            // passed below is that total.
            curY -= gapY;
			
			foreach(Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = itemContainer.layer;
            }
			
			// The hint arrow is shown only when the armoury is at level 0, the row's item id is
			// 400 and the inventory has no item with id 400.
			if(armoury.level == 0 && item.id == 400)
			{
				if(ClientManager.client.userData.inventory.FindItemByItemId(400) == null)
				{
					GlobalAssetManager.GetInstance().ShowHintArrow(listItem.craftButton.inputElement, listItem.craftButton.transform, HintArrow.Rotation.RIGHT);
				}
			}

			displayItemList.Add(listItem);
        });

        scrollArea.PostPopulateY(curY);
    }
	
	/// <summary>
	/// Builds the tab's items from two sources: codex items flagged known, plus the items the
	/// armoury reports as known, both filtered to the tab's category.
	/// </summary>
	private List<ItemInfo> GetItemList(VillageArmouryCraftTabItem.Type category)
	{
		List<Client.Data.KnownItemDef> knownItemList = ClientManager.client.userData.village.GetArmoury().GetKnownItems();
		
		List<ItemInfo> filterKnownItemList = new List<ItemInfo>();
		foreach(Client.Data.KnownItemDef knownItem in knownItemList)
		{
			// Each armoury-known entry is resolved to its full codex ItemInfo by id.
			filterKnownItemList.Add(CodexItems.instance.GetItem(knownItem.id));
		}
		
		List<ItemInfo> itemInfoList = new List<ItemInfo>{};

		//filter weapons
		if(category == VillageArmouryCraftTabItem.Type.WEAPON)
		{
			itemInfoList = CodexItems.instance.GetItemsByType(ItemInfo.Type.Weapon).FindAll(obj => obj.known);
			
			itemInfoList.AddRange(filterKnownItemList.FindAll(obj => obj.type == ItemInfo.Type.Weapon));
		}
		//filter armour
		else
		{
			// Helmet is only a default. WEAPON never reaches this branch, and each armour tab maps
			// to its own armour type.
			ArmourItemInfo.Type armourType = ArmourItemInfo.Type.Helmet;
			switch(category)
			{
			case VillageArmouryCraftTabItem.Type.ARMOUR_ARMS:
				armourType = ArmourItemInfo.Type.Arms;
				break;
			case VillageArmouryCraftTabItem.Type.ARMOUR_HANDS:
				armourType = ArmourItemInfo.Type.Hands;
				break;
			case VillageArmouryCraftTabItem.Type.ARMOUR_HELMET:
				armourType = ArmourItemInfo.Type.Helmet;
				break;
			case VillageArmouryCraftTabItem.Type.ARMOUR_LEGS:
				armourType = ArmourItemInfo.Type.Legs;
				break;
			case VillageArmouryCraftTabItem.Type.ARMOUR_TORSO:
				armourType = ArmourItemInfo.Type.Torso;
				break;		
			}

			// Codex armour is filtered first by its known flag, then by the tab's armour type.
			itemInfoList = CodexItems.instance.GetItemsByType(ItemInfo.Type.Armour).FindAll(obj => obj.known).FindAll(obj => (obj as ArmourItemInfo).armourType == armourType);
		
			List<ItemInfo> knownCategoryList = filterKnownItemList.FindAll(obj => obj.type == ItemInfo.Type.Armour);
				
			itemInfoList.AddRange(knownCategoryList.FindAll(obj => (obj as ArmourItemInfo).armourType == armourType));		
		}
		
		return itemInfoList;
	}

    private void RefreshItems()
    {
        displayItemList.ForEach(obj => obj.Refresh());
    }
	
	public void InitHint (HintArrow.Type hintType)
	{
		// Only the chainmail hint type is handled. Its arrow points at the fourth tab (index 3),
		// offset 10 units to the left.
		if(hintType == HintArrow.Type.ARMOURY_CRAFT_COMMON_CHAINMAIL)
		{
			GlobalAssetManager.GetInstance().ShowHintArrow(tabManager.tabs[3].inputElement, HintArrow.DELAY, tabManager.tabs[3].transform, HintArrow.Rotation.RIGHT, new Vector3(-10.0f,0.0f,0.0f),Vector3.zero,Vector3.one);		
		}
	}
}
