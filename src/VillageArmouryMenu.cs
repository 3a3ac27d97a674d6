/*
 * Runs the armoury building window with info and craft tabs and guides the player with hint
 * arrows. Enable hooks both the tab bar and the building's OnStatusChange, so buildingDef must be
 * set before Enable and stay the same object until Disable unhooks it. InitPanels opens the info
 * tab and may point an arrow at the craft tab; switching tabs or closing the window hides the
 * arrow.
 */
using UnityEngine;
using System.Collections;
using Client.Data;
using Client;

public class VillageArmouryMenuParams : VillageBuildingMenuParams {
    public VillageArmouryTabItem.Type initPanelType;
}

public class VillageArmouryMenu : VillageBuildingMenu {

    public VillageArmouryTabManager tabManager;
    public VillageArmouryInfoPanel armouryInfoPanel;
    public VillageArmouryCraftPanel craftPanel;
    
    protected override void Awake()
    {
        base.Awake();
        villageBuildingId = 6;
    }
    
    protected override void Enable()
    {
        base.Enable();
        buildingDef.OnStatusChange += HandleOnStatusChange;
        tabManager.onSelectTab += OnSelectTab;
    }

    void HandleOnStatusChange (VillageBuildingStatusChange obj)
    {
        // Only a change from Processing to Idle while the client is not logged in points the arrow
        // at the close button; every other change is ignored.
        if(obj.oldStatus == VillageBuildingStatusDef.Type.Processing && obj.newStatus == VillageBuildingStatusDef.Type.Idle && !ClientManager.client.isLoggedIn)
        {
            GlobalAssetManager.GetInstance().ShowHintArrow(closeButton, closeButton.transform, HintArrow.Rotation.RIGHT);
        }
    }
    
    protected override void Disable()
    {
        base.Disable();
        buildingDef.OnStatusChange -= HandleOnStatusChange;
        tabManager.onSelectTab -= OnSelectTab;
    }

    void OnSelectTab(VillageArmouryTabItem.Type type)
    {
        // The arrow is hidden first so that an arrow from before the switch does not stay on
        // screen; the craft tab then shows its own hint through InitHint after it opens.
        GlobalAssetManager.GetInstance().HideHintArrow();

        infoPanel.Close();
        armouryInfoPanel.gameObject.SetActive(false);
        craftPanel.Close();
        
        switch(type)
        {
            case VillageArmouryTabItem.Type.INFO:
                armouryInfoPanel.gameObject.SetActive(true);
                infoPanel.Open();
                break;
            case VillageArmouryTabItem.Type.CRAFT:
                craftPanel.Open();
                
                craftPanel.InitHint(param.hintType);
                break;
        }
    }
    
    protected override IEnumerator ProcessClose()
    {
        // Hides the arrow before the base close runs, so the arrow does not outlive the window.
        GlobalAssetManager.GetInstance().HideHintArrow();
        return base.ProcessClose();
    }

    protected override void InitPanels()
    {
        base.InitPanels();

        craftPanel.Init(this.buildingDef, this, this.param.hintType);
        
        tabManager.SelectTabByType(VillageArmouryTabItem.Type.INFO);
        OnSelectTab(VillageArmouryTabItem.Type.INFO);
        
        // The arrow goes on tabs[1] for either craft hint type, or when xp is under 100,
        // tutorialESDone is 0 and the inventory has no item with id 400. This must come after
        // OnSelectTab, which hides the arrow.
        if(param.hintType == HintArrow.Type.ARMOURY_CRAFT || param.hintType == HintArrow.Type.ARMOURY_CRAFT_COMMON_CHAINMAIL || ((ClientManager.client.userData.resources.xp < 100) && ClientManager.client.userData.profile.tutorialESDone == 0 && ClientManager.client.userData.inventory.FindItemByItemId(400) == null))
        {
            GlobalAssetManager.GetInstance().ShowHintArrow(tabManager.tabs[1].inputElement, HintArrow.DELAY, tabManager.tabs[1].transform, HintArrow.Rotation.LEFT, new Vector3(30, 0, -0.5f), Vector3.zero, Vector3.one);
        }
    }

    protected override void HandleOnInfoPanelUpdated ()
    {
        armouryInfoPanel.RefreshInfoDisplay(this.buildingDef, infoPanel.isUpgradePanelVisible);
    }

    protected override void RefreshContent()
    {
        base.RefreshContent();
        
        if(infoPanel.isOpen)
        {
            armouryInfoPanel.RefreshInfoDisplay(this.buildingDef, infoPanel.isUpgradePanelVisible);
        }
        else if(craftPanel.isOpen)
        {
            craftPanel.RefreshDisplay();
        }
        
        for(int i=1;i<tabManager.tabs.Count;i++)
        {
            var tab = tabManager.tabs[i];
            tab.gameObject.SetActive(this.buildingDef.level >= 0);
        }
    }
}
