/*
 * Adds a troop capacity line to the building upgrade view after the base refresh, e.g. capacity 20
 * rising to 25 reads "TROOP CAPACITY: 25 (+5)".
 */
using UnityEngine;

public class VillageTrainingCampUpgradePanel : VillageBuildingUpgradePanel 
{
	public tk2dTextMesh capacityLabel;
	
	public override void RefreshDisplay()
	{
		base.RefreshDisplay ();
		
		float currCapacity = (buildingDef.GetLevelInfo() as Client.Data.Codex.TrainingCampLevel).capacity;
		float nextCapacity = (buildingDef.GetNextLevelInfo()  as Client.Data.Codex.TrainingCampLevel).capacity;
		
		capacityLabel.text = "TROOP CAPACITY: " + nextCapacity + " (+" + (nextCapacity - currCapacity) + ")";
		capacityLabel.Commit();
	}
}
