/*
 * Barracks upgrade panel that adds nothing to the base panel's display.
 */
using Client.Data;
using Client.Data.Codex;
using UnityEngine;

public class VillageBarracksUpgradePanel : VillageBuildingUpgradePanel
{
	public override void RefreshDisplay ()
	{
		base.RefreshDisplay();	
	}

}
