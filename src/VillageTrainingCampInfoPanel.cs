/*
 * Fills the training camp's troop-capacity label from its level data. An unbuilt camp hides the
 * label. Otherwise the label shows the current capacity or, in upgrade view, the next level's
 * capacity and the gain.
 */
using UnityEngine;
using Client;

using Client.Data;
using Client.Data.Codex;

using Unit = UnitIndDef;
using UnitType = Client.Data.Codex.UnitInfo.Type;

public class VillageTrainingCampInfoPanel : MonoBehaviour {
	
	public tk2dTextMesh itemCapacityLabel;
	
	public void RefreshInfoDisplay(VillageBuildingDef buildingDef, bool isUpgradeDisplay) {
		
		// Returns before Commit, so an unbuilt camp only hides the label.
		if(buildingDef.isBuilt == false) {
			itemCapacityLabel.gameObject.SetActive(false);
			return;
		}
		
		TrainingCampLevel curLevelInfo = buildingDef.GetLevelInfo() as TrainingCampLevel;
		
		if(isUpgradeDisplay == false)
		{
			itemCapacityLabel.text = "TROOP CAPACITY: " + curLevelInfo.capacity;
		}
		else
		{
			TrainingCampLevel nextLevelInfo = buildingDef.GetNextLevelInfo() as TrainingCampLevel;
			
			int curCapacity = curLevelInfo.capacity;
			int nextCapacity = nextLevelInfo.capacity;
			
			// Example: current capacity 20, next 30, gives "TROOP CAPACITY: 30 (+10)".
			itemCapacityLabel.text = "TROOP CAPACITY: " + nextCapacity + " (+" + (nextCapacity - curCapacity) + ")";
		}
		
		itemCapacityLabel.Commit();
		
	}
}
