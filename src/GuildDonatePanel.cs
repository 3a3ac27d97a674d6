/*
 * Lists the items or troops the player can donate in a scroll area and hands the chosen one to the
 * parent donate menu as its attached item. Selecting a tab stores the type and redraws, and
 * inventory updates also redraw. Init stores the parent window, then RefreshDisplay either selects
 * the troops tab or only refreshes existing entries. Selecting the tab leads to a redraw through
 * the tab manager's callback. Init must run before any redraw, because Redraw reads the parent's
 * scrolling layer.
 */
using UnityEngine;
using Client;
using System.Collections.Generic;
using Client.Data;

public class GuildDonatePanel : MonoBehaviour {
    public GuildDonatePanelTabManager tabManager;
    public GameObject itemPrefab;
    public GameObject troopPrefab;
    public ScrollArea scrollArea;
    public GameObject itemContainer;
    List<InventoryItemIcon> displayItemList = new List<InventoryItemIcon>();
    List<TroopIndListItem> displayTroopList = new List<TroopIndListItem>();
    /// <summary>
    /// Defaults to TROOPS, the first enum value, until a tab is selected.
    /// </summary>
    GuildDonatePanelTabItem.Type currentType;
    GuildDonateMenu parentWindow;

    void OnEnable()
    {
        tabManager.onSelectTab += OnSelectTab;
        ClientManager.client.userData.inventory.onUpdated += HandleOnInventoryUpdated;
    }

    void OnDisable()
    {
        tabManager.onSelectTab -= OnSelectTab;
        ClientManager.client.userData.inventory.onUpdated -= HandleOnInventoryUpdated;
    }

    void OnSelectTab (GuildDonatePanelTabItem.Type type)
    {
        currentType = type;
        Redraw();
    }

    void HandleOnInventoryUpdated ()
    {
        Redraw();
    }

    public void RefreshDisplay()
    {
        // With both lists empty nothing has been drawn, so selecting the troops tab triggers a
        // full Redraw; this path is also taken again after a draw that produced no entries.
        if(displayTroopList.Count == 0 && displayItemList.Count == 0)
            tabManager.SelectTabByType(GuildDonatePanelTabItem.Type.TROOPS);
        else
            RefreshItems();
    }

    public void Init(GuildDonateMenu parentWindow)
    {
        this.parentWindow = parentWindow;

        RefreshDisplay();
    }

    public void Redraw()
    {
        // Only one list is filled per call; the other stays empty, so its loop below adds nothing.
        List<ItemDef> itemList = new List<ItemDef>();
        List<UnitIndDef> troopList = new List<UnitIndDef>();
        if(currentType == GuildDonatePanelTabItem.Type.ITEMS){
            itemList = ClientManager.client.userData.inventory.items;
        }
        else
        {
            TrainingCampDef campDef = ClientManager.client.userData.village.GetTrainingCamp();
            // Without a training camp the troop list stays empty.
            if(campDef != null)
                troopList = campDef.GetTroops();
        }

        // Items are laid out four per row, 17 apart, starting at (10, -7); troops go in one column
        // from (0, 0), 14.5 apart.
        float gapY = 17;
        float gapX = 17;
        float startX = 10;
        float curY = -7;

        if(currentType == GuildDonatePanelTabItem.Type.TROOPS){
            curY = 0;
            gapY = 14.5f;
            startX = 0;
        }

        float curX = startX;
        int count = 0;
        int count2 = 0;

        // Old entries are destroyed before new ones are built, so the lists hold only this draw's
        // entries.
        displayItemList.ForEach((obj) => {Destroy(obj.gameObject);});
        displayItemList.Clear();

        displayTroopList.ForEach((obj) => { Destroy(obj.gameObject);});
        displayTroopList.Clear();

        int rowCount = 0;

        // The container takes the parent's scrolling layer, and every spawned child is set to it
        // below.
        itemContainer.layer = parentWindow.GetScrollingLayer();
        itemList.ForEach((ItemDef item) => {
            GameObject obj = Instantiate(itemPrefab) as GameObject;
            InventoryItemIcon icon = obj.GetComponent<InventoryItemIcon>();
            // The callback ignores its arguments and attaches the captured item.
            icon.Init(InventoryItemIcon.Mode.DEFAULT, item, ItemDefMenu.Mode.DONATE, (ItemDefMenu.Action a, ItemDef b)=>{ parentWindow.SetAttachedItem(item); });
            displayItemList.Add(icon);

            obj.transform.parent = itemContainer.transform;
            obj.transform.localPosition = new Vector3(curX, curY, 0);
            obj.transform.localScale = Vector3.one;

            Transform[] allTransforms = obj.GetComponentsInChildren<Transform>(true);
            foreach(Transform t in allTransforms){
                t.gameObject.layer = itemContainer.layer;
            }
            rowCount++;
            curX += gapX;
            // After the fourth icon the row wraps: with 5 items, x runs 10, 27, 44, 61 at y -7,
            // and the fifth sits at x 10, y -24.
            if(rowCount == 4){
                rowCount = 0;
                curX = startX;
                curY -= gapY;
            }
        });

        foreach(UnitIndDef troop in troopList)
        {
            GameObject obj = Instantiate(troopPrefab) as GameObject;
            TroopIndListItem troopItem = obj.GetComponent<TroopIndListItem>();
            troopItem.Init(troop, OnSelectTroop, "DONATE");
            displayTroopList.Add(troopItem);

            obj.transform.parent = itemContainer.transform;
            obj.transform.localPosition = new Vector3(curX, curY, 0);
            obj.transform.localScale = Vector3.one;
            Transform[] allTransforms = obj.GetComponentsInChildren<Transform>(true);
            foreach(Transform t in allTransforms){
                t.gameObject.layer = itemContainer.layer;
            }
            curY -= gapY;
        }

        // A partly filled last row has not moved curY past itself, so one more gap is taken: 5
        // items end at -24, then -41; exactly 4 items stop at -24. Troops leave rowCount at 0.
        if(rowCount != 0)
            curY -= gapY;

        // The final curY is given to the scroll area as the content's extent.
        scrollArea.PostPopulateY(curY);
    }

    void OnSelectTroop(ItemDefMenu.Action action, UnitIndDef unit){
        // The troop is converted to an item before being attached.
        parentWindow.SetAttachedItem(unit.ToItem());
    }

    /// <summary>
    /// Refreshes existing entries in place without destroying or rebuilding them.
    /// </summary>
    void RefreshItems(){
        displayItemList.ForEach((obj) => { obj.Refresh(); });
        displayTroopList.ForEach((obj) => { obj.Refresh(); });
    }
}
