/*
 * Builds and maintains a vertical scrolling list of the apothecary's scroll recipes, one
 * VillageApothecaryScrollsListItem per recipe. RefreshDisplay does a full build on its first call
 * and afterwards only refreshes the existing rows. While the panel is enabled, any inventory
 * update triggers a full rebuild. Redraw destroys the old rows, spawns one prefab per recipe going
 * downward, moves every spawned object onto the window's scrolling layer, and finally tells the
 * scroll area how far the content extends.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data.Codex;
using Client.Data;
using Client;

public class VillageApothecaryScrollsPanel : VillageBuildingPanel
{
	public GameObject							itemPrefab;
	public ScrollArea							scrollArea;
	public GameObject							itemContainer;

	private List<VillageApothecaryScrollsListItem>			displayItemList = new List<VillageApothecaryScrollsListItem>();
	
	/// <summary>
	/// Set by Redraw; nothing in this class sets it back to false, so after the first build
	/// RefreshDisplay only refreshes.
	/// </summary>
	private bool 								hasDrawn = false;
	
	private PlaceableDef						placeableDef;

	void OnEnable()
	{
		ClientManager.client.userData.inventory.onUpdated += HandleOnInventoryUpdated;
	}
	
	void OnDisable()
	{
		ClientManager.client.userData.inventory.onUpdated -= HandleOnInventoryUpdated;
	}

	void HandleOnInventoryUpdated ()
	{
		Redraw();
	}
	
	public override void RefreshDisplay()
	{
		if (!hasDrawn)
		{
			Redraw();
		}
		else
		{
			RefreshItems();
		}
	}
	
	public void Redraw()
	{
		hasDrawn = true;

		// fetch our items
		ApothecaryDef apothecaryDef = ClientManager.client.userData.village.GetApothecary();

		// fetch our scroll items
		List<Client.Data.Codex.ItemInfo> recipeItems = new List<Client.Data.Codex.ItemInfo>();

		foreach (KnownItemDef apothecaryRecipe in apothecaryDef.GetRecipes())
		{
			// Recipes whose id is not a scroll are skipped.
			if (ItemDef.IsScroll(apothecaryRecipe.id))
			{
				recipeItems.Add(CodexItems.instance.GetItem(apothecaryRecipe.id));
			}
		}

		// create the items - vertically, per item
		float gapY = 17;
			
		float startX = 0;
		float curY = 0;	
		
		// Old rows are destroyed and the list emptied first so a rebuild does not stack new rows
		// on top of old ones.
		displayItemList.ForEach(obj => Destroy(obj.gameObject));
		displayItemList.Clear();

		itemContainer.layer = parentWindow.GetScrollingLayer();
 		
		recipeItems.ForEach(item =>
		{
			GameObject listItem = Instantiate(itemPrefab) as GameObject;
			listItem.transform.parent = itemContainer.transform;
			// Rows step down by gapY, so the third row sits at y = -34.
			listItem.transform.localPosition = new Vector3(startX, curY, 0);
			listItem.transform.localScale = Vector3.one;

			VillageApothecaryScrollsListItem listItemScript = listItem.GetComponent<VillageApothecaryScrollsListItem>();				
			listItemScript.Init(item);
			
			// Passing true includes inactive children, so labels hidden at this point still get
			// the scrolling layer.
			Transform[] childTransforms = listItem.GetComponentsInChildren<Transform>(true);
			
			foreach (Transform childTransform in childTransforms)
			{
				childTransform.gameObject.layer = itemContainer.layer;
			}
			
			curY -= gapY;
			
			displayItemList.Add(listItemScript);

		}
		);

		//enable scroll
		scrollArea.PostPopulateY(curY);
	}
	
	private void RefreshItems ()
	{
		displayItemList.ForEach(obj => obj.Refresh());
	}
}
