/*
 * Adds the storehouse line to the building upgrade panel: after the base refresh, it shows the
 * next level's item storage and the gain over the current level.
 */
using UnityEngine;
using Client;

using Client.Data;
using Client.Data.Codex;

using Unit = UnitIndDef;
using UnitType = Client.Data.Codex.UnitInfo.Type;

public class VillageStorehouseUpgradePanel : VillageBuildingUpgradePanel {
	
	public tk2dTextMesh itemCapacityLabel;
	
	public override void RefreshDisplay() {
		
		base.RefreshDisplay();
		
		// Both level lookups are read after base.RefreshDisplay, and both must be StorehouseLevel,
		// or the as casts give null.
		StorehouseLevel curLevelInfo = buildingDef.GetLevelInfo() as StorehouseLevel;
		StorehouseLevel nextLevelInfo = buildingDef.GetNextLevelInfo() as StorehouseLevel;
		int curCapacity = curLevelInfo.capacity;
		int nextCapacity = nextLevelInfo.capacity;
		
		// Example: current 200, next 300, gives "ITEM STORAGE: 300 ITEMS (+100)".
		itemCapacityLabel.text = "ITEM STORAGE: " + nextCapacity + " ITEMS (+" + (nextCapacity - curCapacity) + ")";
		itemCapacityLabel.Commit();	
	}
}
