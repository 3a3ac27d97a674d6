/*
 * Lists the architect's boosts vertically in a scroll area, or only updates a "required" message
 * when the architect's level is below the codex threshold. hasDrawn is cleared on disable, so the
 * first RefreshDisplay after the panel is re-enabled rebuilds the list. Later calls just refresh
 * the existing rows.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data.Codex;
using Client.Data;
using Client;

public class VillageArchitectBoostsPanel : VillageBuildingPanel
{
	public GameObject							itemPrefab;
	public ScrollArea							scrollArea;
	public GameObject							itemContainer;
	
	public tk2dTextMesh							notYetLabel;
	
	private List<VillageArchitectBoostsListItem>			displayItemList = new List<VillageArchitectBoostsListItem>();
	
	private bool 								hasDrawn = false;

	void OnEnable()
	{
	}
	
	void OnDisable()
	{
		// Clearing this makes the next RefreshDisplay rebuild the list, picking up boosts or level
		// changes made while the panel was hidden.
		hasDrawn = false;
	}
	
	void OnSelectTab()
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

		//check if we may actually view the boosts
		if (ClientManager.client.userData.village.GetArchitect().level < CodexVillage.instance.GetArchitectLevelBoostRequirement())
		{
			notYetLabel.text = "LEVEL " + (CodexVillage.instance.GetArchitectLevelBoostRequirement() + 1) + " ARCHITECT REQUIRED";
			notYetLabel.Commit();
			return;
		}
			
		notYetLabel.gameObject.SetActive(false);

		
		// fetch our items
		List<BoostDef> boosts = ClientManager.client.userData.village.GetArchitect().boosts;

		// create the items - vertically, per item
		float gapY = 17;
			
		float startX = 0;
		float curY = 0;
		
		int row = 0;
		int column = 0;
		
		// Old rows are destroyed before rebuilding so rows are not duplicated.
		displayItemList.ForEach(obj => Destroy(obj.gameObject));
		displayItemList.Clear();
		
		itemContainer.layer = parentWindow.GetScrollingLayer();

		boosts.ForEach(item =>
		{
			GameObject listItem = Instantiate(itemPrefab) as GameObject;
			listItem.transform.parent = itemContainer.transform;
			listItem.transform.localPosition = new Vector3(startX, curY, 0);
			listItem.transform.localScale = Vector3.one;

			VillageArchitectBoostsListItem listItemScript = listItem.GetComponent<VillageArchitectBoostsListItem>();				
			listItemScript.Init(item);
			
			// Includes inactive children so that hidden labels also move to the scrolling layer.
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
