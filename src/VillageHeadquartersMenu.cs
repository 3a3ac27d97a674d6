/*
 * Headquarters window built on the base building menu, adding info, equip and items tabs.
 * Selecting a tab closes every panel and opens the chosen one; the once-a-second refresh then
 * updates only the open tab's panel and points the scroll camera's mask at its scroll area. Hint
 * arrows point at the upgrade button at level 0 or on request, and at the close button once an
 * upgrade to level 1 finishes.
 */
using Client.Data;
using Client.Data.Codex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VillageHeadquartersMenu : VillageBuildingMenu
{
	public VillageHeadquartersTabManager tabManager;
	public VillageHeadquartersInfoPanel hqInfoPanel;
	public VillageHeadquartersEquipPanel equipPanel;
	public VillageHeadquartersInventoryPanel inventoryPanel;
	public HeroStatSlotsHorizontal heroSlots;
	public CameraInputHandler scrollCameraInputHandler;

	protected override void Awake ()
	{
		base.Awake ();
		villageBuildingId = (int)VillageBuildingId.Headquarters;
	}
	
	protected override void Enable()
	{
		base.Enable();
		
		// A second listener beside the base one added in ProcessOpen; this one only handles the
		// hint arrow.
		buildingDef.OnStatusChange += HandleOnStatusChange;
		tabManager.onSelectTab += OnSelectTab;
	}

	void HandleOnStatusChange (VillageBuildingStatusChange obj)
	{
		// Only the finish of an upgrade that reaches level 1 points the hint arrow at the close
		// button.
		if (obj.oldStatus == VillageBuildingStatusDef.Type.Upgrading && obj.newStatus == VillageBuildingStatusDef.Type.Idle && obj.buildingDef.level == 1)
			GlobalAssetManager.GetInstance().ShowHintArrow(closeButton, closeButton.transform, HintArrow.Rotation.RIGHT);
	}

	protected override void Disable()
	{
		base.Disable();
		
		buildingDef.OnStatusChange -= HandleOnStatusChange;
		tabManager.onSelectTab -= OnSelectTab;
	}

	private void OnSelectTab (VillageHeadquartersTabItem.Type type)
	{
		infoPanel.Close();
		hqInfoPanel.gameObject.SetActive(false);
		equipPanel.Close();
		inventoryPanel.Close();
		heroSlots.gameObject.SetActive(false);

		bool isShowStatusInfo = false;

		switch (type)
		{
		case VillageHeadquartersTabItem.Type.INFO:
			infoPanel.Open();
			hqInfoPanel.gameObject.SetActive(true);
			break;
		case VillageHeadquartersTabItem.Type.EQUIP:
			equipPanel.Open();
			isShowStatusInfo = true;
			heroSlots.gameObject.SetActive(true);
			break;
		case VillageHeadquartersTabItem.Type.ITEMS:
			inventoryPanel.Open();
			break;
		}

		// The status panel is hidden on the equip tab and shown on the others.
		statusInfo.gameObject.SetActive(!isShowStatusInfo);
	}

	protected override IEnumerator ProcessClose ()
	{
		GlobalAssetManager.GetInstance().HideHintArrow();
		return base.ProcessClose ();
	}
	
	protected override void InitPanels ()
	{
		base.InitPanels ();

		equipPanel.Init(buildingDef, this, param.hintType);
		inventoryPanel.Init(buildingDef, this, param.hintType);
		
		// The upgrade button gets the hint arrow at level 0 or when the caller asked for the
		// headquarters upgrade hint.
		if (buildingDef.level == 0 || (param as VillageHeadquartersMenuParams).hintType == HintArrow.Type.UPGRADE_HEADQUARTERS)
			GlobalAssetManager.GetInstance().ShowHintArrow(infoPanel.upgradeButton, infoPanel.upgradeButton.transform, HintArrow.Rotation.RIGHT);

		tabManager.SelectTabByType(VillageHeadquartersTabItem.Type.INFO);
		// Called directly as well, so the panels start in the info layout.
		OnSelectTab(VillageHeadquartersTabItem.Type.INFO);
	}
	
	protected override void HandleOnInfoPanelUpdated()
	{
		hqInfoPanel.RefreshInfoDisplay(buildingDef, infoPanel.isUpgradePanelVisible);
	}

	protected override void RefreshContent()
	{
		base.RefreshContent();

		if (infoPanel.isOpen)
		{
			hqInfoPanel.RefreshInfoDisplay(buildingDef, infoPanel.isUpgradePanelVisible);
		}
		else if (equipPanel.isOpen)
		{
			equipPanel.RefreshDisplay();
			// The scroll camera's mask follows whichever scrolling panel is open.
			scrollCameraInputHandler.mask = equipPanel.scrollArea.collider;
		}
		else if (inventoryPanel.isOpen)
		{
			inventoryPanel.RefreshDisplay();
			scrollCameraInputHandler.mask = inventoryPanel.scrollArea.collider;
		}

		// Show/Hide tab buttons based on HQ level
		for (int i = 1; i < tabManager.tabs.Count; i++)
		{
			TabItem tab = tabManager.tabs[i];
			tab.gameObject.SetActive(buildingDef.level >= 0);
		}
	}
}
