/*
 * Shows the architect's placeables as a vertical list of instantiated rows, filtered by the
 * category of the selected tab. While the panel is enabled, tab selection and inventory updates
 * both rebuild the list through Redraw. RefreshDisplay selects and draws the Towers tab the first
 * time; after that it only refreshes the existing rows. Disabling the panel clears hasDrawn, so
 * the next display builds the list again from the Towers tab.
 */
using UnityEngine;
using System.Collections.Generic;
using Client;
using Client.Data.Codex;

public class VillageArchitectPlaceablesPanel : VillageBuildingPanel
{
    public VillageArchitectPlaceablesTabManager tabManager;
  	public GameObject itemPrefab;
    public ScrollArea scrollArea;
    public GameObject itemContainer;

    private Client.Data.Codex.PlaceableInfo.Category currentCategory;
    private PlaceableDef placeableDef;
    private List<VillageArchitectPlaceablesListItem> displayItemList = new List<VillageArchitectPlaceablesListItem>();
	/// <summary>
	/// False until Redraw first runs; RefreshDisplay uses it to choose between a full build and a
	/// per-row refresh.
	/// </summary>
	private bool hasDrawn = false;

    private void OnEnable()
	{
        tabManager.onSelectTab += OnSelectTab;
		
		ClientManager.client.userData.inventory.onUpdated += HandleOnInventoryUpdated;
    }

    private void OnDisable()
	{
        tabManager.onSelectTab -= OnSelectTab;
	
		ClientManager.client.userData.inventory.onUpdated -= HandleOnInventoryUpdated;
		
		hasDrawn  = false;
    }

    private void OnSelectTab(Client.Data.Codex.PlaceableInfo.Category category)
	{
        Redraw(category);
    }

    private void HandleOnInventoryUpdated()
	{
        Redraw(currentCategory);
    }

    public override void RefreshDisplay() 
	{
		if(!hasDrawn)
		{
			tabManager.SelectTabByType(Client.Data.Codex.PlaceableInfo.Category.Towers);
			OnSelectTab(Client.Data.Codex.PlaceableInfo.Category.Towers);
		}
		else
		{
    	    RefreshItems();
		}
    }

    public void Redraw(Client.Data.Codex.PlaceableInfo.Category category)
    {
		hasDrawn = true;
		currentCategory = category;
	
        // Keeps only the architect's placeables whose info category matches; no match leaves an
        // empty list and a scroll height of zero.
        List<Client.Data.PlaceableStateDef> itemList = ClientManager.client.userData.village.GetArchitect().placeables.FindAll(obj => (obj.GetInfo().category == category));

        float gapY = 17.0f;
        float startX = 0.0f;
        float curY = 0.0f;

        // Old rows are destroyed and forgotten before rebuilding, so repeated redraws do not stack
        // rows.
        displayItemList.ForEach(obj => GameObject.Destroy(obj.gameObject));
        displayItemList.Clear();

        itemContainer.layer = parentWindow.GetScrollingLayer();

        itemList.ForEach(item => {

            GameObject go = Instantiate(itemPrefab) as GameObject;
            go.transform.parent = itemContainer.transform;
            go.transform.localPosition = new Vector3(startX, curY, 0.0f);
            go.transform.localScale = Vector3.one;

            VillageArchitectPlaceablesListItem listItem = go.GetComponent<VillageArchitectPlaceablesListItem>();
            listItem.Init(item);

            // The true argument includes inactive children, so every part of the row, hidden or
            // not, takes the scrolling layer.
            foreach(Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = itemContainer.layer;
            }

            // Rows step down by 17 units: the third row sits at y = -34, and after n rows curY is
            // -17n.
            curY -= gapY;

            displayItemList.Add(listItem);
        });

        // Hands the scroll area the total (negative) height of the rows just placed.
        scrollArea.PostPopulateY(curY);
    }

    private void RefreshItems()
    {
        displayItemList.ForEach(obj => obj.Refresh());
    }
}
