/*
 * Extends the generic building upgrade panel by adding the gold capacity the next level brings,
 * drawn after the base class has drawn its own content.
 */
using UnityEngine;
using Client.Data.Codex;
using Client.Data;

public class VillageGoldVaultUpgradePanel : VillageBuildingUpgradePanel {

	public tk2dTextMesh		goldCapacityLabel;

	public override void RefreshDisplay () {
		base.RefreshDisplay();

		GoldVaultLevel goldVaultLevel = buildingDef.GetLevelInfo() as GoldVaultLevel;
		GoldVaultLevel nextGoldVaultLevel = buildingDef.GetNextLevelInfo() as GoldVaultLevel;
		int capacity = goldVaultLevel.capacity;
		int nextCapacity = nextGoldVaultLevel.capacity;
		// The text shows the next capacity plus the difference from the current level, such as
		// "(+500)".
		goldCapacityLabel.text = "GOLD CAPACITY: " + nextCapacity + " (+" + (nextCapacity - capacity) + ")";
		goldCapacityLabel.Commit();
	}
}
