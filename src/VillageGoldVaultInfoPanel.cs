/*
 * Writes a gold vault's capacity into one label: the current capacity, or, for an upgrade view,
 * the next level's capacity together with the gain.
 */
using UnityEngine;
using Client.Data.Codex;
using Client.Data;

public class VillageGoldVaultInfoPanel : MonoBehaviour {

	public tk2dTextMesh		goldCapacityLabel;

	public void RefreshInfoDisplay (VillageBuildingDef buildingDef, bool isUpgradeDisplay) {
        // An unbuilt vault hides the label and returns before any level info is read.
        if (!buildingDef.isBuilt) {
            goldCapacityLabel.gameObject.SetActive(false);
            return;
        }

		GoldVaultLevel goldVaultLevel = buildingDef.GetLevelInfo() as GoldVaultLevel;

		if (!isUpgradeDisplay) {
			goldCapacityLabel.text = "GOLD CAPACITY: " + goldVaultLevel.capacity.ToString();
		}
		else {
			GoldVaultLevel nextGoldVaultLevel = buildingDef.GetNextLevelInfo() as GoldVaultLevel;
			int capacity = goldVaultLevel.capacity;
			int nextCapacity = nextGoldVaultLevel.capacity;
			// For example, a current capacity of 1000 and a next capacity of 1500 give "GOLD
			// CAPACITY: 1500 (+500)".
			goldCapacityLabel.text = "GOLD CAPACITY: " + nextCapacity + " (+" + (nextCapacity - capacity) + ")";
		}
		goldCapacityLabel.Commit();
	}
}
