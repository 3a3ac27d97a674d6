/*
 * Lists the inventory items of the selected category as a grid of icons, five per row, together
 * with a count of items against capacity. Tab selection and inventory updates rebuild the grid
 * through Redraw, while RefreshDisplay only refreshes the existing icons once a first draw has
 * happened. OnDisable clears hasDrawn, so the next display starts again from the Weapon tab.
 */
using Client;
using Client.Data;
using Client.Data.Codex;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MyProfileInventoryPanel : TabPanel
{
    public MyProfileInventoryTabManager tabManager;
    public GameObject itemPrefab;
    public ScrollArea scrollArea;
    public GameObject itemContainer;
    public tk2dTextMesh storageLabel;

    bool hasDrawn = false;
    List<InventoryItemIcon> displayItemList = new List<InventoryItemIcon>();
    PlaceableDef placeableDef;
    ItemInfo.Type currentItemType = ItemInfo.Type.Weapon;

    void OnEnable()
    {
        tabManager.onSelectTab += OnSelectTab;
        ClientManager.client.userData.inventory.onUpdated += HandleOnInventoryUpdated;
    }

    void OnDisable()
    {
        tabManager.onSelectTab -= OnSelectTab;
        ClientManager.client.userData.inventory.onUpdated -= HandleOnInventoryUpdated;
        hasDrawn = false;

    }

    void OnSelectTab(ItemInfo.Type type)
    {
        Redraw(type);
    }

    void HandleOnInventoryUpdated()
    {
        Redraw(currentItemType);
    }

    public override void RefreshDisplay()
    {
        // The first display after enabling selects and draws the Weapon tab. Later calls only
        // update the label and the existing icons.
        if (!hasDrawn)
        {
            tabManager.SelectTabByType(ItemInfo.Type.Weapon);
            OnSelectTab(ItemInfo.Type.Weapon);
        }
        else
        {
            RefreshItems();
        }
    }

    public void Redraw(ItemInfo.Type itemType)
    {
        hasDrawn = true;

        currentItemType = itemType;

        List<ItemDef> itemDefs = ClientManager.client.userData.inventory.FindItemsByCategory(itemType);
        // The Weapon tab also lists Usable and Scroll items, appended after the weapons in that
        // order.
        if (itemType == ItemInfo.Type.Weapon)
        {
            itemDefs.AddRange(ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Usable));
            itemDefs.AddRange(ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Scroll));
        }

        // The grid starts at (8, -8) with 17-unit steps. After every fifth icon, x returns to 8
        // and y drops one row.
        float gapY = 17;
        float gapX = 17;
        float startX = 8;
        float curY = -8;
        float curX = startX;

        int rowCount = 0;
        int itemCount = 0;

        // Old icons are destroyed before rebuilding, so the grid never mixes icons from two
        // redraws.
        displayItemList.ForEach(obj => Destroy(obj.gameObject));
        displayItemList.Clear();

        int itemMaxPerRow = 5;
        int rowCount2 = 0;
        itemContainer.layer = parentWindow.GetScrollingLayer();
        itemDefs.ForEach((item) =>
        {
            GameObject go = Instantiate(itemPrefab) as GameObject;

            go.transform.parent = itemContainer.transform;
            go.transform.localPosition = new Vector3(curX, curY, 0);
            go.transform.localScale = Vector3.one;

            InventoryItemIcon displayItem = go.GetComponent<InventoryItemIcon>();
            displayItem.Init(item);

            foreach (Transform child in go.GetComponentsInChildren<Transform>(true))
            {
                child.gameObject.layer = itemContainer.layer;
            }

            // Counts icons in the current row and wraps once it reaches itemMaxPerRow.
            rowCount2++;
            curX += gapX;
            if (rowCount2 == itemMaxPerRow)
            {
                rowCount2 = 0;
                curX = startX;
                curY -= gapY;
            }

            displayItemList.Add(displayItem);
        });

        // A partly filled last row still needs its height. For example, seven items end with
        // rowCount2 = 2 and curY = -25, and this step makes it -42.
        if (rowCount2 != 0)
            curY -= gapY;

        scrollArea.contentExtents.width = scrollArea.boundExtents.width;
        // Converts the grid height to world units and raises it to at least the visible height.
        // The negative y makes the content extend downward from the top.
        scrollArea.contentExtents.height = -curY * scrollArea.transform.lossyScale.y;
        if (scrollArea.contentExtents.height < scrollArea.boundExtents.height)
        {
            scrollArea.contentExtents.height = scrollArea.boundExtents.height;
        }
        scrollArea.contentExtents.y = -scrollArea.contentExtents.height;

        // Shows the total item count against the inventory capacity.
        storageLabel.text = string.Format("INVENTORY: {0}/{1} ITEMS", ClientManager.client.userData.inventory.GetTotalItems(), ClientManager.client.userData.inventory.GetCapacity());
        storageLabel.Commit();
    }

    /// <summary>
    /// Updates the storage count and each existing icon in place, without recreating any of them.
    /// </summary>
    void RefreshItems()
    {
        storageLabel.text = string.Format("INVENTORY: {0}/{1} ITEMS", ClientManager.client.userData.inventory.GetTotalItems(), ClientManager.client.userData.inventory.GetCapacity());
        storageLabel.Commit();

        displayItemList.ForEach(obj => obj.Refresh());
    }
}
