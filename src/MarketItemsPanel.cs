/*
 * Fills a scrolling list with market items for one tab. Open maps the tab to an item type and
 * calls Redraw. Redraw reads the visible items from CodexMarket, drops expired ones and sorts the
 * rest by order. It then destroys the old rows, creates one prefab row per item stacked downward,
 * and resizes the scroll area to fit. Refresh updates the existing rows in place without
 * rebuilding them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class MarketItemsPanel : MonoBehaviour
{
	public GameObject itemPrefab;
	
	public ScrollArea scrollArea;
	public GameObject itemContainer;
	
	private List<MarketPurchaseListItem> displayItemList = new List<MarketPurchaseListItem>();
	
	private MarketItemInfo.Type itemType;
	
	private int scrollingLayer;
	
	/// <summary>
	/// The scrolling layer has to be set before Redraw, which puts every row on it.
	/// </summary>
	public void Init(int scrollingLayer){
		this.scrollingLayer = scrollingLayer;
	}

    public void Open(MarketTabItem.Type tabType)
    {
		
		gameObject.SetActive(true);
		
		// Any other tab type leaves itemType as it was.
		switch(tabType){
			case MarketTabItem.Type.GEAR:
			itemType = MarketItemInfo.Type.Gear;
			break;
			
			case MarketTabItem.Type.PLANTS:
			itemType = MarketItemInfo.Type.Plants;
			break;
			
			case MarketTabItem.Type.USABLES:
			itemType = MarketItemInfo.Type.Usables;
			break;
		}
        
		Redraw();
    }
	
	public void Redraw(){
		List<MarketItemInfo> displayItems = CodexMarket.instance.GetVisibleItems().FindAll(item => item.type == itemType);
		
		// An expiry with sec of 0 means the item never expires; only items whose expiry is set and
		// is before the server-adjusted time are removed.
		displayItems.RemoveAll(item => item.expiry.sec > 0 && item.expiry < ClientManager.client.serverAdjustedUTC);
		
		displayItems.Sort((MarketItemInfo p1, MarketItemInfo p2)=>
		{
	     	return p1.order.CompareTo(p2.order);
		});
		
		float gapY = 17;
		
		float startX = 0;
		float curY = 0;
		
		//destroy old list item
		displayItemList.ForEach(delegate (MarketPurchaseListItem obj) {
			UnityEngine.Object.Destroy(obj.gameObject);
		});
		
		displayItemList.Clear();
		
		this.itemContainer.layer = scrollingLayer;
		
		displayItems.ForEach(delegate (Client.Data.Codex.MarketItemInfo item) {
			GameObject listItem = (UnityEngine.Object.Instantiate(itemPrefab)) as GameObject;
			listItem.transform.parent = itemContainer.transform;
			// Rows start at y 0 and each one moves curY down by gapY, so the third row sits at y
			// -34.
			listItem.transform.localPosition = new Vector3(startX, curY, 0);
			listItem.transform.localScale = Vector3.one;
			
			MarketPurchaseListItem listPanel = listItem.GetComponent<MarketPurchaseListItem>();
			listPanel.Init(item);
			curY -= gapY;
			
				// Children, including inactive ones, take the container's layer so the scrolling
				// camera renders the whole row.
				foreach(Transform child in listItem.GetComponentsInChildren<Transform>(true)){
					child.gameObject.layer = itemContainer.layer;
				}
			
			displayItemList.Add(listPanel);
		});
		
		// The scroll area is updated first so its bounds are current before the content size is
		// worked out.
		scrollArea.LateUpdate();
		scrollArea.contentExtents.width = scrollArea.boundExtents.width;
		// Content height is the stacked row height scaled to world units; for example, 5 rows give
		// -curY of 85, times the lossy y scale.
		scrollArea.contentExtents.height = -curY * scrollArea.transform.lossyScale.y;
		// A short list is given at least the visible height, so there is nothing to scroll.
		if(scrollArea.contentExtents.height < scrollArea.boundExtents.height){
			scrollArea.contentExtents.height = scrollArea.boundExtents.height;
		}
		scrollArea.contentExtents.y = -scrollArea.contentExtents.height;
		scrollArea.ScrollToTop();
	}
	
	public void Refresh(){
		displayItemList.ForEach(delegate (MarketPurchaseListItem obj) {
			obj.Refresh();
		});
	}
}
