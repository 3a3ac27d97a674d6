/*
 * Barracks panel that lists one upgrade row per unit state inside a scroll area. RefreshDisplay
 * builds the rows while the list is empty and only refreshes them after that. Nothing clears the
 * list when the panel is disabled, so rows built once are kept across enables.
 */
using UnityEngine;
using System.Collections.Generic;
using Client;
using Client.Data;

public class VillageBarracksUpgradeUnitPanel : VillageBuildingPanel
{
	public GameObject itemPrefab;
	public ScrollArea scrollArea;
	public GameObject itemContainer;
	
	List<VillageBarracksUpgradeUnitListItem> displayItemList = new List<VillageBarracksUpgradeUnitListItem>();
	
	void OnEnable ()
	{
		
	}
	
	void OnDisable ()
	{
	}
	
	
	public override void RefreshDisplay()
	{
		if (displayItemList.Count == 0)
		{
			Redraw ();
		}
		else
		{
			RefreshItems ();
		}
	}
	
	public void Redraw ()
	{		
		List<UnitStateDef> stateList = ClientManager.client.userData.village.GetBarracks().GetUnitStates();
		
		// Rows are stacked downward 17 units apart.
		float gapY = 17f;
		float startX = 0;
		float curY = 0;
		
		// Rows from an earlier build are destroyed before new ones are made, so rebuilding does
		// not leave duplicates behind.
		displayItemList.ForEach (delegate (VillageBarracksUpgradeUnitListItem obj) {
			GameObject.Destroy(obj.gameObject);
		});
		displayItemList.Clear ();
		
		stateList.ForEach (delegate(UnitStateDef unitStateDef) {
			GameObject go = Instantiate(itemPrefab) as GameObject;
			go.transform.parent = itemContainer.transform;
			go.transform.localPosition = new Vector3(startX, curY, 0);
			go.transform.localScale = Vector3.one;
			VillageBarracksUpgradeUnitListItem listItem = go.GetComponent<VillageBarracksUpgradeUnitListItem>();
			listItem.Init(unitStateDef);
			
			curY -= gapY;
			
			displayItemList.Add(listItem);
			
		});
		
		scrollArea.contentExtents.width = scrollArea.boundExtents.width;
		// Content height is the stacked height in world units: 5 rows give curY -85, which at a
		// lossy y-scale of 0.01 gives 0.85.
		scrollArea.contentExtents.height = -curY * scrollArea.transform.lossyScale.y;
		// Content shorter than the visible bounds is raised to the bounds height.
		if (scrollArea.contentExtents.height < scrollArea.boundExtents.height)
		{
			scrollArea.contentExtents.height = scrollArea.boundExtents.height;
		}
		
		// A negative y places the content so it extends downward from the top edge.
		scrollArea.contentExtents.y = -scrollArea.contentExtents.height;
		
		// Scrolls to the top so the first row is visible after each rebuild.
		scrollArea.ScrollToTop ();
		
	}
	void RefreshItems ()
	{
		displayItemList.ForEach(delegate(VillageBarracksUpgradeUnitListItem obj) {
			obj.Refresh();
		});
	}
}
