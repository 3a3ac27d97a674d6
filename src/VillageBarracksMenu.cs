/*
 * Runs the barracks building window with info, recruit and upgrade-unit tabs. It opens on the tab
 * named by the params' initPanelType, not on a fixed tab. RefreshContent updates the open panel
 * and shows tabs past the first only at level 0 or above. It also fills the status unit slots from
 * the front of the recruit queue.
 */
using UnityEngine;
using Client.Data;

public class VillageBarracksMenuParams : VillageBuildingMenuParams {
    public VillageBarracksTabItem.Type initPanelType;
}

public class VillageBarracksMenu : VillageBuildingMenu {

    public VillageBarracksTabManager tabManager;
    public VillageBarracksInfoPanel barracksInfoPanel;
    public VillageBarracksRecruitPanel recruitPanel;
    public VillageBarracksUpgradeUnitPanel upgradePanel;

    public UnitSlotsHorizontal unitSlots;

    protected override void Awake()
    {
        base.Awake();
        villageBuildingId = 2;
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
    /// Closes all three panels, then opens only the chosen one; an unknown type leaves them all
    /// closed.
    /// </summary>
    void OnSelectTab(VillageBarracksTabItem.Type type)
    {
        infoPanel.Close();
        barracksInfoPanel.gameObject.SetActive(false);
        recruitPanel.Close();
        upgradePanel.Close();
        
        switch(type)
        {
            case VillageBarracksTabItem.Type.INFO:
                infoPanel.Open();
                barracksInfoPanel.gameObject.SetActive(true);
                break;
            case VillageBarracksTabItem.Type.RECRUIT:
                recruitPanel.Open();
                break;
            case VillageBarracksTabItem.Type.UPGRADE:
                upgradePanel.Open();
                break;
        }
    }
    
    protected override void InitPanels()
    {
        base.InitPanels();
        
        recruitPanel.Init(this.buildingDef, this, param.hintType);
        upgradePanel.Init(this.buildingDef, this, param.hintType);
        
        // param must be a VillageBarracksMenuParams; otherwise the cast gives null and reading
        // initPanelType fails.
        tabManager.SelectTabByType((param as VillageBarracksMenuParams).initPanelType);
        OnSelectTab((param as VillageBarracksMenuParams).initPanelType);
    }

    protected override void HandleOnInfoPanelUpdated ()
    {
        barracksInfoPanel.RefreshInfoDisplay(this.buildingDef, infoPanel.isUpgradePanelVisible);
    }

    protected override void RefreshContent()
    {
        base.RefreshContent();
        
        if(infoPanel.isOpen)
        {
            barracksInfoPanel.RefreshInfoDisplay(this.buildingDef, infoPanel.isUpgradePanelVisible);
        }
        else if(recruitPanel.isOpen)
        {
            recruitPanel.RefreshDisplay();
        }
        else if(upgradePanel.isOpen)
        {
            upgradePanel.RefreshDisplay();
        }
        
        for(int i=1;i<tabManager.tabs.Count;i++)
        {
            var tab = tabManager.tabs[i];
            tab.gameObject.SetActive(this.buildingDef.level >= 0);
        }
        
        // Requires buildingDef to be a BarracksDef.
        var queue = (this.buildingDef as BarracksDef).queue;
            
        // Only the first queue entry counts. A queue whose first entry is not RecruitUnits clears
        // the slots even if a later entry is. A RecruitUnits entry at the front shows its units in
        // VIEW mode under the status slots holder.
        if(queue.Count > 0) {
            
            var item = queue[0];
            
            if(item.type == BarracksQueueItemDef.Type.RecruitUnits) {
                unitSlots.transform.parent = statusInfo.slotsHolder;
                unitSlots.transform.localPosition = Vector3.zero;
                unitSlots.transform.localScale = Vector3.one;
                
                unitSlots.Init((item as BarracksQueueItemRecruitUnitsDef).unitCollectionDefs, UnitIcon.Mode.VIEW, true);
            }
            else {
                unitSlots.Clear();
            }

        }
        else {
            unitSlots.Clear();
        }
    }
}
