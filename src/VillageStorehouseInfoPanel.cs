/*
 * Fills the storehouse item-capacity label from the building's level data. An unbuilt building
 * hides the label. Otherwise the label shows either the current capacity or, in upgrade view, the
 * next level's capacity and the gain.
 */
using UnityEngine;
using Client;

using Client.Data;
using Client.Data.Codex;

using Unit = UnitIndDef;
using UnitType = Client.Data.Codex.UnitInfo.Type;

public class VillageStorehouseInfoPanel : MonoBehaviour {
	
	public tk2dTextMesh itemCapacityLabel;
	
	public void RefreshInfoDisplay(VillageBuildingDef buildingDef, bool isUpgradeDisplay) {
		
		// Returns before Commit, so an unbuilt building only hides the label.
		if(buildingDef.isBuilt == false) {
			itemCapacityLabel.gameObject.SetActive(false);
			return;
		}
		
		StorehouseLevel curLevelInfo = buildingDef.GetLevelInfo() as StorehouseLevel;
		
		if(isUpgradeDisplay == false)
		{
			itemCapacityLabel.text = "ITEM CAPACITY: " + curLevelInfo.capacity;
		}
		else
		{
			StorehouseLevel nextLevelInfo = buildingDef.GetNextLevelInfo() as StorehouseLevel;
			
			int curCapacity = curLevelInfo.capacity;
			int nextCapacity = nextLevelInfo.capacity;
			
			// Example: current capacity 100, next 150, gives "ITEM CAPACITY: 150 (+50)".
			itemCapacityLabel.text = "ITEM CAPACITY: " + nextCapacity + " (+" + (nextCapacity - curCapacity) + ")";
		}
		
		itemCapacityLabel.Commit();
		
	}
}
