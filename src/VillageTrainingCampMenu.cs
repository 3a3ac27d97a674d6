/*
 * Tabbed menu for village building id 3 with info, troops and shield tabs.
 * VillageTrainingCampMenuParams carries the tab to open first. Tab selection closes every panel
 * and opens the chosen one. RefreshContent refreshes whichever panel is open, checking info,
 * troops and shield in that order. It hides the tabs after the first while the building level is
 * negative.
 */
using System;
using Client.Data;

public class VillageTrainingCampMenuParams : VillageBuildingMenuParams
{
	public VillageTrainingCampTabItem.Type initPanelType;
}

public class VillageTrainingCampMenu : VillageBuildingMenu
{
	public VillageTrainingCampTabManager tabManager;
	public VillageTrainingCampInfoPanel trainingCampInfoPanel;
	public VillageTrainingCampTroopsPanel troopsPanel;
	public VillageTrainingCampShieldPanel shieldPanel;
	
	protected override void Awake()
	{
        base.Awake();
        villageBuildingId = 3;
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
	/// Closing all four first guarantees that exactly one tab's panels are visible after the
	/// switch.
	/// </summary>
	private void OnSelectTab(VillageTrainingCampTabItem.Type type)
	{
		infoPanel.Close();
		trainingCampInfoPanel.gameObject.SetActive(false);
		troopsPanel.Close();
		shieldPanel.Close();
		
		switch (type)
		{
			case VillageTrainingCampTabItem.Type.INFO:
				infoPanel.Open();
				trainingCampInfoPanel.gameObject.SetActive(true);
			break;
			case VillageTrainingCampTabItem.Type.TROOPS:
				troopsPanel.Open();
			break;
			case VillageTrainingCampTabItem.Type.SHIELD:
				shieldPanel.Open();
			break;
		}
	}
	
	protected override void InitPanels()
	{
		base.InitPanels();
		
		troopsPanel.Init(buildingDef, this, param.hintType);
		shieldPanel.Init(buildingDef, this, param.hintType);
		
		// Requires param to be a VillageTrainingCampMenuParams. For any other params type the cast
		// yields null and these lines throw.
		tabManager.SelectTabByType((param as VillageTrainingCampMenuParams).initPanelType);
		OnSelectTab((param as VillageTrainingCampMenuParams).initPanelType);
	}
	
	protected override void HandleOnInfoPanelUpdated()
	{
		trainingCampInfoPanel.RefreshInfoDisplay(buildingDef, infoPanel.isUpgradePanelVisible);
	}
	
	protected override void RefreshContent()
	{
		base.RefreshContent();
		
		if (infoPanel.isOpen)
		{
			trainingCampInfoPanel.RefreshInfoDisplay(buildingDef, infoPanel.isUpgradePanelVisible);
		}
		else if (troopsPanel.isOpen)
		{
			troopsPanel.RefreshDisplay();
		}
		else if (shieldPanel.isOpen)
		{
			shieldPanel.RefreshDisplay();
		}
		
		// Starting at 1 keeps the first tab visible. The other tabs appear only once
		// buildingDef.level is 0 or higher.
		for (int ii = 1; ii < tabManager.tabs.Count; ii++)
		{
			TabItem t = tabManager.tabs[ii];
			t.gameObject.SetActive(buildingDef.level >= 0);
		}
	}
}
