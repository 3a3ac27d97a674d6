/*
 * Lays out one inventory icon per item in a four-column grid inside a scroll area, then sets the
 * scroll content size from the grid depth. Init stores its arguments and calls RefreshDisplay. The
 * icons are built only on the first call and are refreshed in place after that, so a changed item
 * list is shown only after Redraw.
 */
using UnityEngine;
using System.Collections.Generic;

public class TroopListPanel : MonoBehaviour 
{
    public GameObject itemPrefab;
    public ScrollArea scrollArea;
    public GameObject itemContainer;
	
    private List<Client.Data.ItemDef> itemList;
    private Client.Data.Codex.ItemInfo.Type currentItemType;
    private TroopListMenu parentWindow;
	
    private ItemDefMenu.Mode itemMode;
    private System.Action<ItemDefMenu.Action, Client.Data.ItemDef> onDo;

    private List<InventoryItemIcon> displayItemList = new List<InventoryItemIcon>();
	
    public void RefreshDisplay()
    {
        if (displayItemList.Count == 0)
            Redraw();
        else RefreshItems();
    }

    public void Init(TroopListMenu parentWindow, List<Client.Data.ItemDef> itemList, ItemDefMenu.Mode itemMode, 
        System.Action<ItemDefMenu.Action, Client.Data.ItemDef> onDo)
    {
        this.parentWindow = parentWindow;
        this.itemList = itemList;
        this.itemMode = itemMode;
        this.onDo = onDo;
        RefreshDisplay();
    }

    public void Disable()
    {
        displayItemList.ForEach(obj => 
        { 
            obj.Disable(); 
        });
    }

    public void Redraw()
    {
        float gapY = 17;
        float gapX = 17;
        float startX = 8;

        float curY = -8;
        float curX = startX;

        int rowCount = 0;
        int colCount = 0;

        // Old icons are destroyed and the list cleared before rebuilding, so repeated Redraw calls
        // replace rows rather than adding to them.
        displayItemList.ForEach(obj => 
        { 
            GameObject.Destroy(obj.gameObject); 
        });
        displayItemList.Clear();

        itemContainer.layer = parentWindow.GetScrollingLayer();

        itemList.ForEach(item =>
        {
            GameObject newItemGO = Instantiate(itemPrefab) as GameObject;
            newItemGO.transform.parent = itemContainer.transform;
            newItemGO.transform.localPosition = new Vector3(curX, curY, 0);
            newItemGO.transform.localScale = Vector3.one;

            InventoryItemIcon newItem = newItemGO.GetComponent<InventoryItemIcon>();
            newItem.Init(InventoryItemIcon.Mode.DEFAULT, item, itemMode, onDo, null, false, null, InventoryItemIcon.ClickMode.ACTION);

            // The true argument includes inactive children, so the whole icon hierarchy ends up on
            // the scrolling layer set on the container.
            foreach (Transform child in newItemGO.GetComponentsInChildren<Transform>(true))
            {
               child.gameObject.layer =  itemContainer.layer;
            }

            rowCount++;
            curX+=gapX;
            // After four items x returns to 8 and y drops by 17: item 5 of 5 is placed at (8,
            // -25).
            if (rowCount == 4)
            {
                rowCount = 0;
                curX = startX;
                curY-=gapY;
            }

            displayItemList.Add(newItem);
        });

        // Without this step a partly filled last row would be cut off: 5 items give curY -42,
        // while exactly 4 give -25.
        if (rowCount != 0)
            curY-=gapY;

        // setup scroll
        scrollArea.LateUpdate();
        scrollArea.contentExtents.width = scrollArea.boundExtents.width;
        // Content height is the grid depth times the scroll area's world scale, raised to the
        // bound height when the grid is shorter than the view.
        scrollArea.contentExtents.height = -curY * scrollArea.transform.lossyScale.y;

        if (scrollArea.contentExtents.height < scrollArea.boundExtents.height)
            scrollArea.contentExtents.height = scrollArea.boundExtents.height;

        scrollArea.contentExtents.y = -scrollArea.contentExtents.height;
        scrollArea.ScrollToTop();
    }

    private void RefreshItems()
    {
        displayItemList.ForEach(obj => 
        { 
            obj.Refresh(); 
        });
    }
}
