/*
 * Runs the architect building window on VillageBuildingMenu with info, placeables and boosts tabs.
 * InitPanels sets up the two list panels with the hint type and opens the info tab. Tab changes
 * come through tabManager's onSelectTab, hooked in Enable and unhooked in Disable. Here the scroll
 * camera mask is set when a tab opens, not on each refresh.
 */
using UnityEngine;
using Client.Data;

public class VillageArchitectMenuParams : VillageBuildingMenuParams {
    public VillageArchitectTabItem.Type initPanelType;
}

public class VillageArchitectMenu : VillageBuildingMenu {

    public VillageArchitectTabManager tabManager;
    public VillageArchitectInfoPanel architectInfoPanel;
    public VillageArchitectPlaceablesPanel placeablesPanel;
    public VillageArchitectBoostsPanel boostsPanel;
    
    public CameraInputHandler scrollCameraInputHandler;

    protected override void Awake()
    {
        base.Awake();
        villageBuildingId = 4;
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
    /// Closes all panels, then opens the chosen one; the placeables and boosts tabs also point
    /// scrollCameraInputHandler's mask at their own scroll area collider.
    /// </summary>
    void OnSelectTab(VillageArchitectTabItem.Type type)
    {
        infoPanel.Close();
        architectInfoPanel.gameObject.SetActive(false);
        placeablesPanel.Close();
        boostsPanel.Close();
        
        switch(type)
        {
            case VillageArchitectTabItem.Type.INFO:
                infoPanel.Open();
                architectInfoPanel.gameObject.SetActive(true);
                break;
            case VillageArchitectTabItem.Type.PLACEABLES:
                placeablesPanel.Open();
                scrollCameraInputHandler.mask = placeablesPanel.scrollArea.collider;
                break;
            case VillageArchitectTabItem.Type.BOOSTS:
                boostsPanel.Open();
                scrollCameraInputHandler.mask = boostsPanel.scrollArea.collider;
                break;
        }
    }
    
    protected override void InitPanels()
    {
        base.InitPanels();

        placeablesPanel.Init(this.buildingDef, this, this.param.hintType);
        boostsPanel.Init(this.buildingDef, this, this.param.hintType);
        
        // Sets the tab bar and the panels to INFO together, so the two agree when the window
        // opens.
        tabManager.SelectTabByType(VillageArchitectTabItem.Type.INFO);
        OnSelectTab(VillageArchitectTabItem.Type.INFO);
    }

    protected override void HandleOnInfoPanelUpdated ()
    {
        architectInfoPanel.RefreshInfoDisplay(this.buildingDef, infoPanel.isUpgradePanelVisible);
    }

    protected override void RefreshContent() 
    {
        base.RefreshContent();
        
        // Only the open panel is refreshed; when none of the three is open, only the tab
        // visibility step runs.
        if(infoPanel.isOpen)
        {
            architectInfoPanel.RefreshInfoDisplay(this.buildingDef, infoPanel.isUpgradePanelVisible);
        }
        else if(placeablesPanel.isOpen)
        {
            placeablesPanel.RefreshDisplay();
        }
        else if(boostsPanel.isOpen)
        {
            boostsPanel.RefreshDisplay();
        }
        
        // Tab 0 is left as it is; tabs from index 1 on are hidden while buildingDef.level is below
        // 0.
        for(int i=1;i<tabManager.tabs.Count;i++)
        {
            var tab = tabManager.tabs[i];
            tab.gameObject.SetActive(this.buildingDef.level >= 0);
        }
    }
}
