/*
 * Runs the apothecary building window on top of VillageBuildingMenu, switching between info,
 * create and scrolls tabs. InitPanels sets up the create and scrolls panels with the menu's hint
 * type, then opens the info tab; later switches come through tabManager's onSelectTab, hooked in
 * Enable. RefreshContent updates only the open panel, shows tabs past the first only when the
 * building level is at least 0, and fills the status slots from the crafting queue.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data;

public class VillageApothecaryMenuParams : VillageBuildingMenuParams {
    public VillageApothecaryTabItem.Type initPanelType;
}

public class VillageApothecaryMenu : VillageBuildingMenu {

    public VillageApothecaryTabManager tabManager;
    public VillageApothecaryInfoPanel apothecaryInfoPanel;
    public VillageApothecaryCreatePanel createPanel;
    public VillageApothecaryScrollsPanel scrollsPanel;

    public IconSlotsGrid itemSlots;
    
    public CameraInputHandler scrollCameraInputHandler;

    protected override void Awake()
    {
        base.Awake();
        villageBuildingId = 9;
    }
    
    protected override void Enable()
    {
        base.Enable();
        tabManager.onSelectTab += OnSelectTab;
    }
    
    protected override void Disable()
    {
        base.Disable();
        tabManager.onSelectTab -= OnSelectTab;
    }

    /// <summary>
    /// Every panel is closed first so that only the chosen tab's panels end up open; a type not in
    /// the switch leaves all of them closed.
    /// </summary>
    void OnSelectTab(VillageApothecaryTabItem.Type type)
    {
        infoPanel.Close();
        apothecaryInfoPanel.gameObject.SetActive(false);
        createPanel.Close();
        scrollsPanel.Close();
        
        switch(type)
        {
            case VillageApothecaryTabItem.Type.INFO:
                apothecaryInfoPanel.gameObject.SetActive(true);
                infoPanel.Open();
                break;
            case VillageApothecaryTabItem.Type.CREATE:
                createPanel.Open();
                break;
            case VillageApothecaryTabItem.Type.SCROLLS:
                scrollsPanel.Open();
                break;
        }
    }
    
    protected override void InitPanels()
    {
        base.InitPanels();
        createPanel.Init(this.buildingDef, this, this.param.hintType);
        scrollsPanel.Init(this.buildingDef, this, this.param.hintType);
        
        // The tab bar is set to INFO and OnSelectTab is also called directly, so the open panels
        // match the highlighted tab.
        tabManager.SelectTabByType(VillageApothecaryTabItem.Type.INFO);
        OnSelectTab(VillageApothecaryTabItem.Type.INFO);
    }

    protected override void HandleOnInfoPanelUpdated ()
    {
        apothecaryInfoPanel.RefreshInfoDisplay(this.buildingDef, infoPanel.isUpgradePanelVisible);
    }

    protected override void RefreshContent()
    {
        base.RefreshContent();
        
        if(infoPanel.isOpen)
        {
            apothecaryInfoPanel.RefreshInfoDisplay(this.buildingDef, infoPanel.isUpgradePanelVisible);
        }
        else if(createPanel.isOpen)
        {
            createPanel.RefreshDisplay();
            // The scroll camera's input mask follows whichever scroll panel is open.
            scrollCameraInputHandler.mask = createPanel.scrollArea.collider;
        }
        else if(scrollsPanel.isOpen)
        {
            scrollsPanel.RefreshDisplay();
            scrollCameraInputHandler.mask = scrollsPanel.scrollArea.collider;
        }
        
        // The loop starts at 1, so the first tab is never hidden; the others show only while level
        // is 0 or above.
        for(int i=1;i<tabManager.tabs.Count;i++)
        {
            var tab = tabManager.tabs[i];
            tab.gameObject.SetActive(this.buildingDef.level >= 0);
        }
        
        // Requires buildingDef to be an ApothecaryDef, since the cast gives null otherwise.
        List<ApothecaryQueueItemDef> queue = (this.buildingDef as ApothecaryDef).queue;
        if(queue.Count > 0)
        {
            List<ItemDef> displayItem = new List<ItemDef>();
            
            // The slot grid is moved under the status info's slots holder on each refresh, at zero
            // offset and unit scale.
            itemSlots.transform.parent = statusInfo.slotsHolder;
            itemSlots.transform.localPosition = Vector3.zero;
            itemSlots.transform.localScale = Vector3.one;

            // Only CreateItem entries get a slot, each with amount 1. The id comes from the
            // ApothecaryQueueItemCreateItemDef subtype when the entry is one, and from craftItemId
            // otherwise; a queue of two CreateItem entries and one other entry shows two slots.
            foreach(var item in queue)
            {
                if(item.type == Client.Data.ApothecaryQueueItemDef.Type.CreateItem)
                {
                    if(item is ApothecaryQueueItemCreateItemDef)
                    {
                        displayItem.Add(new ItemDef { itemId = (item as ApothecaryQueueItemCreateItemDef).itemId, amount = 1 });
                    }
                    else
                        displayItem.Add(new ItemDef { itemId = item.craftItemId, amount = 1 });
                }
            }
            
            itemSlots.Init(displayItem, ItemDefMenu.Mode.INFO);
        }
        else
        {    
            itemSlots.Clear();
        }
    }
}
