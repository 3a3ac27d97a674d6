/*
 * Tabbed menu for village building id 5 that switches between an info tab and an inventory tab. It
 * extends VillageBuildingMenu and listens for tab selection only while enabled. InitPanels sets up
 * the inventory panel and always opens on the info tab. RefreshContent updates only the open
 * panel, and shows the tabs after the first only when the building level is 0 or higher.
 */
using System;
using Client.Data;

public class VillageStorehouseMenuParams : VillageBuildingMenuParams
{
	public VillageStorehouseTabItem.Type initPanelType;
}

public class VillageStorehouseMenu : VillageBuildingMenu
{
	public VillageStorehouseTabManager tabManager;
	public VillageStorehouseInfoPanel storehouseInfoPanel;
	public VillageStorehouseInventoryPanel inventoryPanel;
	
	protected override void Awake()
	{
		base.Awake();
		villageBuildingId = 5;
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
	/// Every panel is closed first, so only the selected tab's panel ends up open.
	/// storehouseInfoPanel is shown and hidden together with the shared infoPanel.
	/// </summary>
	private void OnSelectTab(VillageStorehouseTabItem.Type type)
	{
		infoPanel.Close();
		storehouseInfoPanel.gameObject.SetActive(false);
		inventoryPanel.Close();
		
		switch (type)
		{
			case VillageStorehouseTabItem.Type.INFO:
				infoPanel.Open();
				storehouseInfoPanel.gameObject.SetActive(true);
			break;
			case VillageStorehouseTabItem.Type.INVENTORY:
				inventoryPanel.Open();
			break;
		}
	}
	
	protected override void InitPanels()
	{
		base.InitPanels();
		
		inventoryPanel.Init(buildingDef, this, param.hintType);
		
		// Both the tab highlight and the open panel are set to INFO here.
		tabManager.SelectTabByType(VillageStorehouseTabItem.Type.INFO);
		OnSelectTab(VillageStorehouseTabItem.Type.INFO);
	}
	
	protected override void HandleOnInfoPanelUpdated()
	{
		storehouseInfoPanel.RefreshInfoDisplay(buildingDef, infoPanel.isUpgradePanelVisible);
	}
	
	protected override void RefreshContent()
	{
		base.RefreshContent();
		
		if (infoPanel.isOpen)
		{
			storehouseInfoPanel.RefreshInfoDisplay(buildingDef, infoPanel.isUpgradePanelVisible);
		}
		else if (inventoryPanel.isOpen)
		{
			inventoryPanel.RefreshDisplay();
		}
		
		// Starting at 1 keeps the first tab visible. The other tabs are hidden while
		// buildingDef.level is negative, so level -1 leaves only the first tab.
		for (int ii = 1; ii < tabManager.tabs.Count; ii++)
		{
			TabItem t = tabManager.tabs[ii];
			t.gameObject.SetActive(buildingDef.level >= 0);
		}
	}
}
