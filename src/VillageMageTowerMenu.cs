/*
 * Mage tower window built on the base building menu, with info, recipes and enchant tabs. Choosing
 * a tab closes all three panels and opens one, pointing the scroll camera's mask at the recipes or
 * enchant scroll area. The once-a-second refresh then updates only the open panel. Tabs after the
 * first are shown only while the tower's level is 0 or more.
 */
using Client.Data;
using Client.Data.Codex;
using UnityEngine;

public class VillageMageTowerMenu : VillageBuildingMenu
{
	public VillageMageTowerTabManager tabManager;
	public VillageMageTowerInfoPanel mageTowerInfoPanel;
	public VillageMageTowerRecipesPanel recipesPanel;
	public VillageMageTowerEnchantPanel enchantPanel;
	public CameraInputHandler scrollCameraInputHandler;

	protected override void Awake ()
	{
		base.Awake ();
		// Set before ProcessOpen looks the building up by this id.
		villageBuildingId = (int)VillageBuildingId.MageTower;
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

	private void OnSelectTab (VillageMageTowerTabItem.Type type)
	{
		infoPanel.Close();
		mageTowerInfoPanel.gameObject.SetActive(false);
		recipesPanel.Close();
		enchantPanel.Close();

		switch (type)
		{
		case VillageMageTowerTabItem.Type.INFO:
			infoPanel.Open();
			mageTowerInfoPanel.gameObject.SetActive(true);
			break;
		case VillageMageTowerTabItem.Type.RECIPES:
			recipesPanel.Open();
			// Here the scroll camera's mask is set on tab change, not on each refresh.
			scrollCameraInputHandler.mask = recipesPanel.scrollArea.collider;
			break;
		case VillageMageTowerTabItem.Type.ENCHANT:
			enchantPanel.Open();
			scrollCameraInputHandler.mask = enchantPanel.scrollArea.collider;
			break;
		}
	}
	
	protected override void InitPanels ()
	{
		base.InitPanels ();
		
		infoPanel.Init (buildingDef, this, param.hintType);
		recipesPanel.Init(buildingDef, this, param.hintType);
		enchantPanel.Init(buildingDef, this, param.hintType);
		statusInfo.Init (buildingDef);

		tabManager.SelectTabByType(VillageMageTowerTabItem.Type.INFO);
		// Called directly too, so the panels start in the info layout.
		OnSelectTab(VillageMageTowerTabItem.Type.INFO);
	}
	
	protected override void HandleOnInfoPanelUpdated()
	{
		mageTowerInfoPanel.RefreshInfoDisplay(buildingDef, infoPanel.isUpgradePanelVisible);
	}

	protected override void RefreshContent()
	{
		base.RefreshContent();

		if (infoPanel.isOpen)
		{
			mageTowerInfoPanel.RefreshInfoDisplay(buildingDef, infoPanel.isUpgradePanelVisible);
		}
		else if (recipesPanel.isOpen)
		{
			recipesPanel.RefreshDisplay();
		}
		else if (enchantPanel.isOpen)
		{
			enchantPanel.RefreshDisplay();
		}

		// Show/Hide tab buttons based on Mage Tower level
		for (int i = 1; i < tabManager.tabs.Count; i++)
		{
			TabItem tab = tabManager.tabs[i];
			tab.gameObject.SetActive(buildingDef.level >= 0);
		}
	}
}
