/*
 * Gold vault window: the base building menu with its info panel opened at once and a gold vault
 * display kept in step with it on each refresh.
 */
using Client.Data;
using Client.Data.Codex;
using UnityEngine;

public class VillageGoldVaultMenu : VillageBuildingMenu
{
	public VillageGoldVaultInfoPanel goldVaultInfoPanel;

	protected override void Awake ()
	{
		base.Awake ();
		// Set before ProcessOpen looks the building up by this id.
		villageBuildingId = (int)VillageBuildingId.GoldVault;
	}
	
	protected override void InitPanels ()
	{
		base.InitPanels ();

		infoPanel.Open();
		HandleOnInfoPanelUpdated();
	}
	
	protected override void HandleOnInfoPanelUpdated()
	{
		goldVaultInfoPanel.RefreshInfoDisplay(buildingDef, infoPanel.isUpgradePanelVisible);
	}

	protected override void RefreshContent()
	{
		base.RefreshContent();
		
		if (infoPanel.isOpen)
			goldVaultInfoPanel.RefreshInfoDisplay(buildingDef, infoPanel.isUpgradePanelVisible);
	}
}
