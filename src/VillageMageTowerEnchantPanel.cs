/*
 * Mage tower tab that lists every inventory item with enchantment slots, one row per item. While
 * the panel is enabled, the list is rebuilt whenever the inventory reports an update. Otherwise
 * RefreshDisplay rebuilds only when no rows exist, and refreshes the existing rows when they do.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client.Data;

public class VillageMageTowerEnchantPanel : VillageBuildingPanel {

    public GameObject itemPrefab;
    public ScrollArea scrollArea;
    public GameObject itemContainer;
    public tk2dTextMesh emptyLabel;

    private void OnEnable() {
        Client.ClientManager.client.userData.inventory.onUpdated += HandleOnInventoryUpdated;
    }

    private void OnDisable() {
        Client.ClientManager.client.userData.inventory.onUpdated -= HandleOnInventoryUpdated;
    }

    private void HandleOnInventoryUpdated() {
        // Any inventory change triggers a full rebuild, discarding the current rows.
        Redraw();
    }

    private List<VillageMageTowerEnchantListItem> displayItemList = new List<VillageMageTowerEnchantListItem>();
    public override void RefreshDisplay() {
        if (displayItemList.Count == 0) {
            Redraw();
        } else {
            RefreshItems();
        }
    }

    public void Redraw() {
        displayItemList.ForEach(obj => Destroy(obj.gameObject));
        displayItemList.Clear();

        // Items with no slots are left out.
        List<ItemDef> displayList = Client.ClientManager.client.userData.inventory.items.FindAll(obj => obj.GetInfo().slots > 0);
        if (displayList.Count == 0) {
            emptyLabel.gameObject.SetActive(true);
            // Returning here leaves displayItemList empty, so the next RefreshDisplay calls Redraw
            // again.
            return;
        } else {
            emptyLabel.gameObject.SetActive(false);
        }

        // Rows are ordered by ascending sell price.
        displayList.Sort((x, y) => {
            return x.GetSellPrice().CompareTo(y.GetSellPrice());
        });
        
        float gapY = 17;
        float startX = 0;
        float curY = 0;

        itemContainer.layer = parentWindow.GetScrollingLayer();
        // Rows stack downward 17 units apart, so three items leave curY at -51, the depth passed
        // to PostPopulateY.
        displayList.ForEach(item => {
            GameObject newItem = Instantiate(itemPrefab) as GameObject;
            newItem.transform.parent = itemContainer.transform;
            newItem.transform.localPosition = new Vector3(startX, curY, 0);
            newItem.transform.localScale = Vector3.one;
            
            VillageMageTowerEnchantListItem itemScript = newItem.GetComponent<VillageMageTowerEnchantListItem>();
            itemScript.Init(item);
            curY -= gapY;
            // Every child, inactive ones included, is moved to the container's scrolling layer.
            foreach(Transform t in newItem.GetComponentsInChildren<Transform>(true)) {
                t.gameObject.layer = itemContainer.layer;
            }
            displayItemList.Add(itemScript);
        });

        scrollArea.PostPopulateY(curY);
    }

    private void RefreshItems() {
        displayItemList.ForEach(obj => obj.Refresh());
    }
}
