/*
 * Shows a list of item definitions as a scrolling grid of inventory icons, four per row. Init
 * stores the owning menu, the items, the mode and the action callback, then calls RefreshDisplay.
 * RefreshDisplay builds the icons through Redraw the first time, and after that only asks each
 * existing icon to refresh itself. Redraw rebuilds everything and sizes the scroll content to the
 * rows it placed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client;
using Client.Data;

public class ItemListPanel : MonoBehaviour {

    public GameObject itemPrefab;
    public ScrollArea scrollArea;
    public GameObject itemContainer;

    private List<ItemDef> itemList;
    private Client.Data.Codex.ItemInfo.Type currentItemType;
    private ItemListMenu parentWindow;
    private ItemDefMenu.Mode itemMode;
    private System.Action<ItemDefMenu.Action, ItemDef> onDo;
    /// <summary>
    /// Icons currently shown; when this is empty, RefreshDisplay treats the panel as not yet built
    /// and rebuilds it.
    /// </summary>
    private List<InventoryItemIcon> displayItemList = new List<InventoryItemIcon>();

    public void RefreshDisplay() {
        if (displayItemList.Count == 0) {
            Redraw();
        } else {
            RefreshItems();
        }
    }

    public void Init(ItemListMenu parentWindow, List<ItemDef> itemList, ItemDefMenu.Mode itemMode, System.Action<ItemDefMenu.Action, ItemDef> onDo) {
        this.parentWindow = parentWindow;
        this.itemList = itemList;
        this.itemMode = itemMode;
        this.onDo = onDo;
        RefreshDisplay();
    }

    public void Disable() {
        displayItemList.ForEach(obj => obj.Disable());
    }

    /// <summary>
    /// Lays items out 17 units apart, starting from x=8 and y=-8. With six items, curY is -25 after
    /// the fourth, items five and six share that row, and the partial row then pushes curY to -42.
    /// </summary>
    public void Redraw() {
        float gapY = 17;
        float gapX = 17;
        float startX = 8;
        float curY = -8;
        float curX = startX;

        displayItemList.ForEach(obj => Destroy(obj.gameObject));
        displayItemList.Clear();

        int rowCount = 0;
        
        itemContainer.layer = parentWindow.GetScrollingLayer();
        itemList.ForEach(item => {
            GameObject newItem = Instantiate(itemPrefab) as GameObject;
            newItem.transform.parent = itemContainer.transform;
            newItem.transform.localPosition = new Vector3(curX, curY, 0);
            newItem.transform.localScale = Vector3.one;
            InventoryItemIcon itemScript = newItem.GetComponent<InventoryItemIcon>();
            itemScript.Init(InventoryItemIcon.Mode.DEFAULT, item, itemMode, onDo, null, false, null, InventoryItemIcon.ClickMode.ACTION);

            // Every child, inactive ones included, takes the container's scrolling layer.
            foreach(Transform t in newItem.GetComponentsInChildren<Transform>(true)) {
                t.gameObject.layer = itemContainer.layer;
            }

            rowCount++;
            curX += gapX;
            if (rowCount == 4) {
                rowCount = 0;
                curX = startX;
                curY -= gapY;
            }

            displayItemList.Add(itemScript);
        });
        

        // Counts an unfinished row, so the last icons fit inside the content height.
        if (rowCount != 0) {
            curY -= gapY;
        }

        scrollArea.LateUpdate();
        scrollArea.contentExtents.width = scrollArea.boundExtents.width;
        // Content height is the laid-out depth in world scale, never less than the boundExtents
        // height. With no items it is 8 times the scale before that clamp.
        scrollArea.contentExtents.height = -curY * scrollArea.transform.lossyScale.y;
        if (scrollArea.contentExtents.height < scrollArea.boundExtents.height) {
            scrollArea.contentExtents.height = scrollArea.boundExtents.height;
        }
        scrollArea.contentExtents.y = -1 * (scrollArea.contentExtents.height);

        scrollArea.ScrollToTop();
    }

    private void RefreshItems() {
        displayItemList.ForEach(obj => obj.Refresh());
    }

    public List<InventoryItemIcon> GetItemIcons() {
        return displayItemList;
    }
}
